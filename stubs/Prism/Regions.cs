// Replaces Prism's regions (Prism.Navigation.Regions): bookkeeping in Region, WPF only in RegionHosts
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Prism.Navigation.Regions
{
    public class NavigationContext { }

    public interface IRegionAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedTo(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface INavigationAware : IRegionAware { }

    public interface IRegionManager { IRegionCollection Regions { get; } }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
        bool ContainsRegionWithName(string regionName);
    }

    public interface IRegion
    {
        string Name { get; }
        IEnumerable<object> Views { get; }
        IEnumerable<object> ActiveViews { get; }
        IRegionManager Add(object view);
        IRegionManager Add(object view, string viewName, bool createRegionManagerScope);
        void Activate(object view);
        void Deactivate(object view);
        void Remove(object view);
        void RemoveAll();
    }

    public class Region : IRegion
    {
        readonly List<object> views = new(), active = new();
        readonly RegionManager owner;
        internal object Host;

        public Region(string name, RegionManager owner) { Name = name; this.owner = owner; }

        public string Name { get; }
        // Copies, so callers may activate/deactivate while enumerating
        public IEnumerable<object> Views => views.ToArray();
        public IEnumerable<object> ActiveViews => active.ToArray();

        public IRegionManager Add(object view) => Add(view, null, false);

        // Returns a new manager scoped to the view, else the owner, whose lookups then also search this view
        public IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            // This stub adds a view that is already in the region a second time. Prism throws
            // InvalidOperationException for that.
            views.Add(view);
            // A content region with nothing shown shows the view it is given
            if (Host != null && active.Count == 0 && RegionHosts.IsContent(Host)) Activate(view);
            if (createRegionManagerScope) return new RegionManager(view);
            owner?.Added.Add(view);
            return owner;
        }

        public void Activate(object view)
        {
            // The view shown before stays in the active list and keeps IsActive. Prism makes a
            // ContentControl region single-active, so it deactivates the previous view.
            var was = active.Remove(view);
            active.Add(view);
            Changed(view, was ? null : true);
        }

        public void Deactivate(object view)
        {
            if (active.Remove(view)) Changed(view, false);
        }

        public void Remove(object view)
        {
            // Removing a view that is not in the region does nothing in this stub. Prism throws
            // ArgumentException.
            Deactivate(view);
            views.Remove(view);
            owner?.Added.Remove(view);
        }

        public void RemoveAll()
        {
            foreach (var view in views.ToArray()) Remove(view);
        }

        void Changed(object view, bool? isActive)
        {
            if (Host != null) RegionHosts.Show(Host, active.LastOrDefault());
            if (isActive is not bool on) return;
            if (view is IActiveAware a) a.IsActive = on;
            if (Host != null && RegionHosts.DataContext(view) is IActiveAware d && d != view) d.IsActive = on;
        }
    }

    // The root manager (no scope) searches the application's windows; a scoped one the view it was made for.
    // Both also search views added to their regions without a new scope (latest first), nearest element first.
    public class RegionManager : IRegionManager, IRegionCollection
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager));
        public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);
        public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

        static readonly ConditionalWeakTable<object, Region> regions = new();
        readonly object scope;
        internal readonly List<object> Added = new();

        public RegionManager() { }
        internal RegionManager(object scope) => this.scope = scope;

        public IRegionCollection Regions => this;

        public IRegion this[string regionName] => Find(regionName) ?? throw new KeyNotFoundException($"Region '{regionName}' not found");
        public bool ContainsRegionWithName(string regionName) => Find(regionName) != null;

        Region Find(string name)
        {
            var roots = Enumerable.Reverse(Added).Append(scope).Concat(scope == null ? RegionHosts.Windows() : []);
            var host = RegionHosts.Find(roots, name);
            return host == null ? null : regions.GetValue(host, h => new Region(name, this) { Host = h });
        }
    }

    static class RegionHosts
    {
        public static IEnumerable<object> Windows() => Application.Current?.Windows.Cast<object>().ToArray() ?? [];

        public static object Find(IEnumerable<object> roots, string name)
        {
            var queue = new Queue<object>(roots);
            while (queue.Count > 0)
            {
                if (queue.Dequeue() is not DependencyObject d) continue;
                if (RegionManager.GetRegionName(d) == name) return d;
                foreach (var child in LogicalTreeHelper.GetChildren(d)) queue.Enqueue(child);
            }
            return null;
        }

        public static bool IsContent(object host) => host is ContentControl;

        public static void Show(object host, object view)
        {
            if (host is ContentControl c) c.Content = view;
        }

        public static object DataContext(object view) => (view as FrameworkElement)?.DataContext;
    }
}
