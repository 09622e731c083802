/*
 * Opens and closes the application settings dialog in the Dialog region with two DelegateCommands,
 * following the same pattern as the edit-settings controller. Showing resolves a new
 * ISettingsModel, gives it the app settings and web client from the command parameter, calls
 * SetGroups and adds its view under the name Dialog.
 */
using System.Collections.Generic;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Regions;
using Unity;
using uTorrentNetClient.ModelDesign;
using uTorrentNetClient.ModelDesign.Contracts;
using uTorrentNetClient.ModelDesign.Helper;
namespace uTorrentNetClient.ModelDesign.Settings.Controller
{
    public class SettingsController:ISettingsController
    {
        #region members

        private const string DIALOG = "Dialog";
        private IRegionManager _regionManager;
        private IUnityContainer _container;

        #endregion
        public SettingsController(IRegionManager regionManager, IUnityContainer container)
        {
            _regionManager = regionManager;
            _container = container;
            ShowSettingsCommand = new DelegateCommand<SettingsCommandHelper>((o) => showSettings(o));
            CloseSettingsCommand = new DelegateCommand<object>(o => closeSettings(o));

        }
        public DelegateCommand<SettingsCommandHelper> ShowSettingsCommand { get; private set; }
        public DelegateCommand<object> CloseSettingsCommand { get; private set; }

        private void showSettings(SettingsCommandHelper o)
        {
            IRegion region = _regionManager.Regions[DIALOG];
            object view = region.GetView(DIALOG);
            if (view == null)
            {
                ISettingsModel sm = _container.Resolve<ISettingsModel>();
                // Both properties are assigned before SetGroups runs and before the view is added.
                // A null command parameter throws NullReferenceException here, but only when no
                // dialog is open.
                sm.AppSettings = o.AppSetting;                
                sm.WebClient = o.WebClient;
                sm.SetGroups();
                _regionManager.Regions[DIALOG].Add(sm.View, DIALOG);
            }
        }

        private void closeSettings(object o)
        {
            // Removes any view named Dialog, including one opened by another controller.
            IRegion region = _regionManager.Regions[DIALOG];
            object view = region.GetView(DIALOG);
            if (view != null)
            {
                region.Remove(view);
            }
        }
    }
}
