using System.ComponentModel;

namespace uTorrentNetClient.ModelDesign.Contracts
{
    /// <summary>
    /// The model of the speed window, which the window binds to.
    /// </summary>
    public interface INotifyWindowModel : INotifyPropertyChanged
    {
    }
}
