/*
 * Shows and hides the properties dialog for one torrent in the shared Dialog region, finding the
 * view by name as the settings controllers do. The show command takes a TorrentDecorator, resolves
 * a new IPropertiesModel, sets its Torrent and adds its view under the name Dialog; the close
 * command removes whatever view holds that name.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Regions;
using Unity;
using uTorrentNetClient.ModelDesign;
using uTorrentNetClient.ModelDesign.Contracts;
using uTorrentNetClient.ModelDesign.Helper;

namespace uTorrentNetClient.ModelDesign.TorrentProperties.Controller
{
    public class PropertiesController:IPropertiesController

    {
        #region members

        private const string DIALOG = "Dialog";
        private IRegionManager _regionManager;
        private IUnityContainer _container;

        #endregion
        public PropertiesController(IRegionManager regionManager, IUnityContainer container)
        {
            _regionManager = regionManager;
            _container = container;
            ShowPropertiesCommand = new DelegateCommand<TorrentDecorator>((o) => showProperties(o));
            ClosePropertiesCommand = new DelegateCommand<object>(o => closeProperties(o));

        }
        public DelegateCommand<TorrentDecorator> ShowPropertiesCommand { get; private set; }
        public DelegateCommand<object> ClosePropertiesCommand { get; private set; }

        private void showProperties(TorrentDecorator o)
        {
            IRegion region = _regionManager.Regions[DIALOG];
            object view = region.GetView(DIALOG);
            // Nothing happens while any Dialog view exists, so opening another torrent's
            // properties first needs a close. The torrent passed in, even null, goes to the model
            // unchecked.
            if (view == null)
            {
                IPropertiesModel pm = _container.Resolve<IPropertiesModel>();
                pm.Torrent = o;

                _regionManager.Regions[DIALOG].Add(pm.View, DIALOG);

            }
        }

        private void closeProperties(object o)
        {
            IRegion region = _regionManager.Regions[DIALOG];
            object view = region.GetView(DIALOG);
            if (view != null)
            {
                region.Remove(view);
            }
        }
    }
}
