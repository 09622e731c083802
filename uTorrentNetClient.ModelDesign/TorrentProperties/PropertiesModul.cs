/*
 * Composite module for torrent properties; its constructor stores the Unity container and region
 * manager. Initialize, which the module loader calls after construction, has an empty body, so
 * loading the module adds no registrations or views itself.
 */
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using Unity;
using uTorrentNetClient.ModelDesign.Contracts;
using uTorrentNetClient.ModelDesign.TorrentProperties.Controller;

namespace uTorrentNetClient.ModelDesign.TorrentProperties
{
    public class PropertiesModul : IModule
    {
        private IUnityContainer _container;
        private IRegionManager _regionManager;
        public PropertiesModul(IUnityContainer container, IRegionManager regionManager)
        {
            _container = container;
            _regionManager = regionManager;
          
        }

        public void Initialize()
        {
            
        }

    }
}
