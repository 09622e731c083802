/*
 * Declares two Prism DelegateCommands: one takes a list of settings group mappings and one takes
 * an object. They are named for showing and closing the edit-settings view.
 */
using System.Collections.Generic;
using Microsoft.Practices.Composite.Presentation.Commands;
using uTorrentNetClient.ModelDesign.Helper;

namespace uTorrentNetClient.ModelDesign.Contracts
{
	public interface IEditSettingsController
	{
		#region Properties
		DelegateCommand<List<SettingsGroupMapping>> ShowEditSettingsCommand { get; }
		DelegateCommand<object> CloseEditSettingsCommand { get; }
		#endregion
	}
}
