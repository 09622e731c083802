/*
 * Log levels; Logger writes a level only when its name is listed in LoggingStatus.
 */
namespace SZipHandler.Entities
{
    public enum LogStatus
    {
        DEBUG,
        INFO,
        WARNING,
        ERROR
    }
}
