/*
 * Prism module that keeps the Unity container and region manager it is built with; Initialize is
 * empty, so loading it adds no views to any region.
 */
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using Unity;

namespace uTorrentNetClient.ModelDesign.Settings
{
    public class SettingsModul : IModule
    {
        private readonly IUnityContainer _container;
        private readonly IRegionManager _regionManager;


        public SettingsModul(IUnityContainer container, IRegionManager regionManager)
        {
            _container = container;
            _regionManager = regionManager;
        }

        public void Initialize()
        {
        }
    }
}
