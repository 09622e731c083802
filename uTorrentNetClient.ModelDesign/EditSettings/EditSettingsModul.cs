using Microsoft.Practices.Composite.Modularity;
using Unity;
using Microsoft.Practices.Composite.Regions;

namespace uTorrentNetClient.ModelDesign.EditSettings
{
    /// <summary>
    /// Modul zum Anpassen der Einstellungen von uTorrent
    /// </summary>
    public class EditSettingsModul : IModule
    {
        /// <summary>
        /// Only stores the container and region manager; Initialize registers nothing.
        /// </summary>
        public EditSettingsModul(IUnityContainer container, IRegionManager regionManager)
        {
            this._container = container;
            this._regionManager = regionManager;
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Referenz auf den UnityContainer
        /// </summary>
        private IUnityContainer _container;

        /// <summary>
        /// Referenz auf den RegionManager
        /// </summary>
        private IRegionManager _regionManager;
    }
}
