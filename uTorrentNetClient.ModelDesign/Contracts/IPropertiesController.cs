/*
 * Declares Prism commands, one taking a TorrentDecorator and one an object, named for showing and
 * closing properties.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using uTorrentNetClient.ModelDesign.Helper;

namespace uTorrentNetClient.ModelDesign.Contracts
{
	public interface IPropertiesController
	{
		#region Properties
		DelegateCommand<TorrentDecorator> ShowPropertiesCommand { get; }
		DelegateCommand<object> ClosePropertiesCommand { get; }
		#endregion
	}
}
