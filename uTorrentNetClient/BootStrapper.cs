    /*
     * Sets up the application's Unity container, module catalog and main window for the composite
     * framework's bootstrapper. ConfigureContainer maps each contract interface to its
     * implementation, GetModuleCatalog lists four feature modules, and CreateShell resolves and
     * shows the main window. CreateShell depends on the IShellView registration made in
     * ConfigureContainer, and the shell's constructor needs the notify services registered there
     * too.
     */
    using System.Windows;
    using Microsoft.Practices.Composite.Modularity;
    using Microsoft.Practices.Composite.UnityExtensions;
    using Unity;
    using Unity.Lifetime;
    using uTorrentNetClient.ModelDesign.Contracts;
    using uTorrentNetClient.ModelDesign.EditSettings;
    using uTorrentNetClient.ModelDesign.EditSettings.Controller;
    using uTorrentNetClient.ModelDesign.EditSettings.Model;
    using uTorrentNetClient.ModelDesign.EditSettings.View;
    using uTorrentNetClient.ModelDesign.Helper;
    using uTorrentNetClient.ModelDesign.Main;
    using uTorrentNetClient.ModelDesign.Main.Model;
    using uTorrentNetClient.ModelDesign.Main.View;
    using uTorrentNetClient.ModelDesign.Notify;
    using uTorrentNetClient.ModelDesign.NotifyWindow.Model;
    using uTorrentNetClient.ModelDesign.NotifyWindow.View;
    using uTorrentNetClient.ModelDesign.Settings;
    using uTorrentNetClient.ModelDesign.Settings.Controller;
    using uTorrentNetClient.ModelDesign.Settings.Model;
    using uTorrentNetClient.ModelDesign.Settings.View;
    using uTorrentNetClient.ModelDesign.TorrentProperties;
    using uTorrentNetClient.ModelDesign.TorrentProperties.Controller;
    using uTorrentNetClient.ModelDesign.TorrentProperties.Model;
    using uTorrentNetClient.ModelDesign.TorrentProperties.View;

    namespace uTorrentNetClient
    {
        public class BootStrapper : UnityBootstrapper
        {
            protected override DependencyObject CreateShell()
            {
                // Resolving IShellView builds the single ShellView with its injected dependencies,
                // and the window and its notify window are shown here before the framework
                // receives the shell.
                var shell = Container.Resolve<IShellView>();
                shell.ShowView();
                // The cast yields null for an IShellView implementation that is not a
                // DependencyObject.
                return shell as DependencyObject;
            }

            protected override IModuleCatalog GetModuleCatalog()
            {
                ModuleCatalog moduleCatalog = new ModuleCatalog();
                // The calls can be chained because AddModule returns the catalog. The modules are
                // Main, Settings, Properties and EditSettings.
                moduleCatalog.AddModule(typeof(MainModul))
                             .AddModule(typeof(SettingsModul))
                             .AddModule(typeof(PropertiesModul))
                             .AddModule(typeof(EditSettingsModul));
                return moduleCatalog;
            }

            protected override void ConfigureContainer()
            {
                // With ContainerControlledLifetimeManager, every resolve of IShellView gets the
                // same window. Types registered without a lifetime manager get a new instance on
                // each resolve.
                Container.RegisterType<IShellView, ShellView>(new ContainerControlledLifetimeManager());
                Container.RegisterType<INotify, Notify>();

                Container.RegisterType<IMainView, MainView>();
                Container.RegisterType<IMainModel, MainModel>();

                Container.RegisterType<ISettingsModel, SettingsModel>();
                Container.RegisterType<ISettingsView, SettingsView>();
                Container.RegisterType<ISettingsController, SettingsController>();

                Container.RegisterType<IPropertiesModel, PropertiesModel>();
                Container.RegisterType<IPropertiesView, PropertiesView>();
                Container.RegisterType<IPropertiesController, PropertiesController>();

                Container.RegisterType<IEditSettingsController, EditSettingsController>();
                Container.RegisterType<IEditSettingsModel, EditSettingsModel>();
                Container.RegisterType<IEditSettingsView, EditSettingsView>();

                // One notify window is shared, so the instance that ShellView closes and destroys
                // is the same one any other resolver receives.
                Container.RegisterType<INotifyWindowView, NotifyWindowView>(new ContainerControlledLifetimeManager());
                Container.RegisterType<INotifyWindowModel, NotifyWindowModel>();

                // The base call adds the framework's own services, such as the event aggregator
                // that ShellView's constructor takes.
                base.ConfigureContainer();
            }
        }
    }
