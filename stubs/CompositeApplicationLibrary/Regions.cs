// Stand-in for the Composite Application Library for WPF: only the members that the project
// calls, written for this project. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Microsoft.Practices.Composite.Regions
{
    /// <summary>
    /// The regions of the shell by name.
    /// </summary>
    public interface IRegionManager
    {
        IDictionary<string, IRegion> Regions { get; }
    }

    /// <summary>
    /// A place in the shell that shows the view last added to it.
    /// </summary>
    public interface IRegion
    {
        void Add(object view);
        void Add(object view, string viewName);
        /// <summary>
        /// Null when no view of that name is in the region.
        /// </summary>
        object GetView(string viewName);
        void Remove(object view);
    }

    /// <summary>
    /// Holds the regions; a control in the shell becomes a region by the attached RegionName.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager));

        private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

        public IDictionary<string, IRegion> Regions
        {
            get { return _regions; }
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }
    }

    /// <summary>
    /// Keeps its views in order and hands the last one to its control to show; with none left it
    /// hands null.
    /// </summary>
    public class Region : IRegion
    {
        private readonly List<object> _views = new List<object>();
        private readonly Dictionary<string, object> _namedViews = new Dictionary<string, object>();
        private readonly Action<object> _show;

        public Region(Action<object> show)
        {
            _show = show;
        }

        public void Add(object view)
        {
            _views.Add(view);
            _show(view);
        }

        public void Add(object view, string viewName)
        {
            _namedViews[viewName] = view;
            Add(view);
        }

        public object GetView(string viewName)
        {
            object view;
            _namedViews.TryGetValue(viewName, out view);
            return view;
        }

        public void Remove(object view)
        {
            _views.Remove(view);
            foreach (string name in _namedViews.Where(x => x.Value == view).Select(x => x.Key).ToList())
                _namedViews.Remove(name);
            _show(_views.LastOrDefault());
        }
    }
}
