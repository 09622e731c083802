/*
 * Contract for a model that holds its edit-settings view and receives a list of settings group
 * mappings through SetMapping.
 */
using System.Collections.Generic;
using uTorrentNetClient.ModelDesign.Helper;
using Microsoft.Practices.Composite.Presentation.Commands;


namespace uTorrentNetClient.ModelDesign.Contracts
{
	public interface IEditSettingsModel
	{
		#region Proerties
		IEditSettingsView View { get; set; }
		#endregion

		#region Methoden
		void SetMapping(List<SettingsGroupMapping> mappingList);
		#endregion
	}
}
