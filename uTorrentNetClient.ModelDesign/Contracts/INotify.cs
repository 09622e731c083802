/*
 * Contract that holds a shell view and offers a CloseIcon operation.
 */
namespace uTorrentNetClient.ModelDesign.Contracts
{
    public interface INotify
    {
        IShellView ShellView { get; set; }

        void CloseIcon();
    }
}
