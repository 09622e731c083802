/*
 * Opens and closes the settings editor as a view in the region named Dialog, through two
 * DelegateCommands built in the constructor. Showing resolves a new IEditSettingsModel from the
 * Unity container, hands it the group mapping list and adds its view under the name Dialog. The
 * settings and properties controllers use the same region and view name, so through these
 * controllers only one such dialog is open at a time.
 */
using System.Collections.Generic;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Regions;
using Unity;
using uTorrentNetClient.ModelDesign;
using uTorrentNetClient.ModelDesign.Contracts;
using uTorrentNetClient.ModelDesign.Helper;
namespace uTorrentNetClient.ModelDesign.EditSettings.Controller
{
    public class EditSettingsController : IEditSettingsController
    {
        #region members

        private const string DIALOG = "Dialog";
        private IRegionManager _regionManager;
        private IUnityContainer _container;

        #endregion

        public EditSettingsController(IRegionManager regionManager, IUnityContainer container)
        {
            _regionManager = regionManager;
            _container = container;
            ShowEditSettingsCommand = new DelegateCommand<List<SettingsGroupMapping>>((o) => showEditSettings(o));
            CloseEditSettingsCommand = new DelegateCommand<object>(o => closeEditSettings(o));

        }
        public DelegateCommand<List<SettingsGroupMapping>> ShowEditSettingsCommand { get; private set; }
        public DelegateCommand<object> CloseEditSettingsCommand { get; private set; }

        private void showEditSettings(List<SettingsGroupMapping> o)
        {
            IRegion region = _regionManager.Regions[DIALOG];
            // If a view is already registered under Dialog, whether by this controller or another,
            // the show request is dropped, so a second click does not stack a second dialog.
            object view = region.GetView(DIALOG);
            if (view == null)
            {
                IEditSettingsModel sm = _container.Resolve<IEditSettingsModel>();
                sm.SetMapping(o);
                _regionManager.Regions[DIALOG].Add(sm.View, DIALOG);
            }
        }

        private void closeEditSettings(object o)
        {
            // Removes whatever view holds the name Dialog, even one opened by another controller.
            IRegion region = _regionManager.Regions[DIALOG];
            object view = region.GetView(DIALOG);
            if (view != null)
            {
                region.Remove(view);
            }
        }
    }
}
