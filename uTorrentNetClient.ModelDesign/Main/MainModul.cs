/*
 * Prism module whose Initialize resolves IMainModel from the Unity container and adds that model's
 * View to the region named "Main".
 */
using uTorrentNetClient.ModelDesign.Contracts;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using Unity;

namespace uTorrentNetClient.ModelDesign.Main
{
    public class MainModul : IModule
    {

        private IUnityContainer _container;
        private IRegionManager _regionManager;


        public MainModul(IUnityContainer container, IRegionManager regionManager)
        {
            this._container = container;
            this._regionManager = regionManager;
        }


        public void Initialize()
        {
            var mainModel = _container.Resolve<IMainModel>();
            // A region named "Main" must already be registered with the region manager when this
            // runs.
            _regionManager.Regions["Main"].Add(mainModel.View);
        }
    }
}
