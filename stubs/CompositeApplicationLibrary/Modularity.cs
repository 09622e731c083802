// Stand-in for the Composite Application Library for WPF: only the members that the project
// calls, written for this project. See README.md.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Composite.Modularity
{
    /// <summary>
    /// A module; the bootstrapper creates it through the container and initializes it.
    /// </summary>
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>
    /// The module types, in the order in which they are initialized.
    /// </summary>
    public interface IModuleCatalog
    {
        IEnumerable<Type> Modules { get; }
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<Type> _modules = new List<Type>();

        public IEnumerable<Type> Modules
        {
            get { return _modules; }
        }

        public ModuleCatalog AddModule(Type moduleType)
        {
            _modules.Add(moduleType);
            return this;
        }
    }
}
