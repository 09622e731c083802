// Stand-in for the Composite Application Library for WPF: only the members that the project
// calls, written for this project. See README.md.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using Unity;
using Unity.Lifetime;

namespace Microsoft.Practices.Composite.UnityExtensions
{
    /// <summary>
    /// Starts a composite application: builds the container, configures it, creates the shell,
    /// finds the shell's regions, then creates and initializes each module in catalog order.
    /// </summary>
    public abstract class UnityBootstrapper
    {
        #region Properties

        protected IUnityContainer Container { get; private set; }

        #endregion

        #region Methods

        public void Run()
        {
            Container = new UnityContainer();
            ConfigureContainer();

            DependencyObject shell = CreateShell();
            if (shell != null)
                addRegions(shell, Container.Resolve<IRegionManager>());

            foreach (Type moduleType in GetModuleCatalog().Modules)
                ((IModule)Container.Resolve(moduleType)).Initialize();
        }

        /// <summary>
        /// Registers the event aggregator and the region manager as single instances.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
        }

        protected virtual IModuleCatalog GetModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected abstract DependencyObject CreateShell();

        /// <summary>
        /// Every content control of the shell with a RegionName becomes a region that sets its
        /// content.
        /// </summary>
        private static void addRegions(DependencyObject element, IRegionManager regionManager)
        {
            string name = RegionManager.GetRegionName(element);
            ContentControl control = element as ContentControl;
            if (name != null && control != null)
                regionManager.Regions[name] = new Region(view => control.Content = view);

            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                DependencyObject childElement = child as DependencyObject;
                if (childElement != null)
                    addRegions(childElement, regionManager);
            }
        }

        #endregion
    }
}
