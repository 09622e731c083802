/*
 * Declares Prism commands, one taking a SettingsCommandHelper and one an object, named for showing
 * and closing settings.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using uTorrentNetClient.ModelDesign.Helper;

namespace uTorrentNetClient.ModelDesign.Contracts
{
    public interface ISettingsController
    {
		#region Properties
		DelegateCommand<SettingsCommandHelper> ShowSettingsCommand { get; }
		DelegateCommand<object> CloseSettingsCommand { get; }
		#endregion
    }
}
