using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using Microsoft.Practices.Composite.UnityExtensions;
using Unity;
using Unity.Lifetime;
using uTorrentNetClient.ModelDesign.ConfigurationHandling;
using uTorrentNetClient.ModelDesign.Contracts;
using uTorrentNetClient.ModelDesign.EditSettings;
using uTorrentNetClient.ModelDesign.EditSettings.Controller;
using uTorrentNetClient.ModelDesign.EditSettings.Model;
using uTorrentNetClient.ModelDesign.FileHandling;
using uTorrentNetClient.ModelDesign.Helper;
using uTorrentNetClient.ModelDesign.Main;
using uTorrentNetClient.ModelDesign.Main.Model;
using uTorrentNetClient.ModelDesign.NotifyWindow.Model;
using uTorrentNetClient.ModelDesign.Settings;
using uTorrentNetClient.ModelDesign.Settings.Controller;
using uTorrentNetClient.ModelDesign.Settings.Model;
using uTorrentNetClient.ModelDesign.TorrentProperties;
using uTorrentNetClient.ModelDesign.TorrentProperties.Controller;
using uTorrentNetClient.ModelDesign.TorrentProperties.Model;

namespace uTorrentNet.Tests
{
    /// <summary>
    /// The test double of every WPF view: it only holds what the model hands it.
    /// </summary>
    public class ViewDouble : IMainView, ISettingsView, IPropertiesView, IEditSettingsView, INotifyWindowView
    {
        public object DataContext { get; set; }

        public void ShowView()
        {
        }

        public void CloseView()
        {
        }

        public void Destroy()
        {
        }
    }

    /// <summary>
    /// The speed window's double takes its model as the window does.
    /// </summary>
    public class NotifyWindowViewDouble : ViewDouble
    {
        public NotifyWindowViewDouble(INotifyWindowModel notifyWindowModel)
        {
            DataContext = notifyWindowModel;
        }
    }

    /// <summary>
    /// The client joined as uTorrentNetClient.BootStrapper joins it, with test doubles for the
    /// views, against a stand-in server; the test thread is its GUI thread.
    /// </summary>
    public sealed class ClientScope : IDisposable
    {
        private readonly SynchronizationContext _oldContext = SynchronizationContext.Current;
        private readonly TestBootstrapper _bootstrapper = new TestBootstrapper();

        static ClientScope()
        {
            AppDomain.CurrentDomain.AssemblyResolve += resolveWpf;
        }

        public ClientScope(bool showDialogOnNewTorrent = false)
        {
            Server = new ServerScope();
            SettingsPath = new ConfigRepository().SettingsPath;
            if (Directory.Exists(SettingsPath))
                Directory.Delete(SettingsPath, true);
            FileHandler.SaveToXML(new AppSetting
            {
                Server = "127.0.0.1",
                Port = Server.Port,
                User = ServerScope.User,
                Password = ServerScope.Password,
                RefreshSec = 1,
                ShowDialogOnNewTorrent = showDialogOnNewTorrent
            }, Path.Combine(SettingsPath, "Settings.xml"));
            SynchronizationContext.SetSynchronizationContext(new DispatcherContext());
        }

        public ServerScope Server { get; private set; }
        public string SettingsPath { get; private set; }
        public MainModel Model { get; private set; }

        public IUnityContainer Container
        {
            get { return _bootstrapper.Services; }
        }

        /// <summary>
        /// The view that the dialog region shows, null when none.
        /// </summary>
        public object Dialog
        {
            get { return _bootstrapper.Shown.ContainsKey("Dialog") ? _bootstrapper.Shown["Dialog"] : null; }
        }

        /// <summary>
        /// The model of the dialog's view.
        /// </summary>
        public T DialogModel<T>() where T : class
        {
            ViewDouble view = Dialog as ViewDouble;
            return view == null ? null : view.DataContext as T;
        }

        public ClientScope Start()
        {
            _bootstrapper.Run();
            Model = (MainModel)((ViewDouble)_bootstrapper.Shown["Main"]).DataContext;
            return this;
        }

        /// <summary>
        /// Runs the GUI thread's queue until the condition holds.
        /// </summary>
        public static void PumpUntil(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("The condition was not met in time.");
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // Without settings the model starts no reconnect timer once its server is gone; it is
            // let go only when it has seen that, so that it takes no later test's startup file.
            Server.Dispose();
            if (Model != null)
            {
                Model.AppSetting = null;
                PumpUntil(() => !Model.Connected);
            }
            SynchronizationContext.SetSynchronizationContext(_oldContext);
            StartupFile.File.Clear();
        }

        /// <summary>
        /// MainModel.removeTorrent and EditSettingsModel.saveSettingsMapping name WPF's MessageBox;
        /// Mono has no PresentationFramework to compile them against, so its types are made empty
        /// here. Show only answers None.
        /// </summary>
        private static Assembly resolveWpf(object sender, ResolveEventArgs args)
        {
            if (!args.Name.StartsWith("PresentationFramework,"))
                return null;
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            ModuleBuilder module = assembly.DefineDynamicModule("PresentationFramework");
            Func<string, Type> enumType = name => module.DefineEnum("System.Windows." + name, TypeAttributes.Public, typeof(int)).CreateType();
            Type result = enumType("MessageBoxResult");
            TypeBuilder messageBox = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            ILGenerator show = messageBox.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, result,
                new[] { typeof(string), typeof(string), enumType("MessageBoxButton"), enumType("MessageBoxImage") }).GetILGenerator();
            show.Emit(OpCodes.Ldc_I4_0);
            show.Emit(OpCodes.Ret);
            messageBox.CreateType();
            return assembly;
        }

        /// <summary>
        /// What WPF's dispatcher context does for the GUI thread; Mono does not implement it.
        /// </summary>
        private class DispatcherContext : SynchronizationContext
        {
            private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

            public override void Post(SendOrPostCallback callback, object state)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => callback(state)));
            }
        }

        /// <summary>
        /// uTorrentNetClient.BootStrapper with test doubles for the views and a shell of two
        /// regions, Main and Dialog, that records what they show.
        /// </summary>
        private class TestBootstrapper : UnityBootstrapper
        {
            public readonly Dictionary<string, object> Shown = new Dictionary<string, object>();

            public IUnityContainer Services
            {
                get { return Container; }
            }

            protected override DependencyObject CreateShell()
            {
                IRegionManager regionManager = Container.Resolve<IRegionManager>();
                foreach (string name in new[] { "Main", "Dialog" })
                    regionManager.Regions[name] = new Region(view => Shown[name] = view);
                return null;
            }

            protected override IModuleCatalog GetModuleCatalog()
            {
                return new ModuleCatalog()
                    .AddModule(typeof(MainModul))
                    .AddModule(typeof(SettingsModul))
                    .AddModule(typeof(PropertiesModul))
                    .AddModule(typeof(EditSettingsModul));
            }

            protected override void ConfigureContainer()
            {
                Container.RegisterType<IMainView, ViewDouble>();
                Container.RegisterType<IMainModel, MainModel>();
                Container.RegisterType<ISettingsModel, SettingsModel>();
                Container.RegisterType<ISettingsView, ViewDouble>();
                Container.RegisterType<ISettingsController, SettingsController>();
                Container.RegisterType<IPropertiesModel, PropertiesModel>();
                Container.RegisterType<IPropertiesView, ViewDouble>();
                Container.RegisterType<IPropertiesController, PropertiesController>();
                Container.RegisterType<IEditSettingsController, EditSettingsController>();
                Container.RegisterType<IEditSettingsModel, EditSettingsModel>();
                Container.RegisterType<IEditSettingsView, ViewDouble>();
                Container.RegisterType<INotifyWindowView, NotifyWindowViewDouble>(new ContainerControlledLifetimeManager());
                Container.RegisterType<INotifyWindowModel, NotifyWindowModel>();
                base.ConfigureContainer();
            }
        }
    }
}
