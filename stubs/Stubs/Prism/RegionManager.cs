// Stand-in for Prism's region manager and view-model locator (WPF). Navigation shows the named view
// of the program's assembly in the region, creating it once and reusing it, and calls
// OnNavigatedTo on its view model when that is INavigationAware. AutoWireViewModel sets a view's
// DataContext to <root>.ViewModels.<ViewName>ViewModel.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using Prism.Regions;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism.Regions
{
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private readonly Dictionary<string, ContentControl> _regions = new Dictionary<string, ContentControl>();
        private readonly Dictionary<string, FrameworkElement> _views = new Dictionary<string, FrameworkElement>();

        public static RegionManager Current { get; } = new RegionManager();

        public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ContentControl control && e.NewValue is string name)
            {
                Current._regions[name] = control;
            }
        }

        public void RequestNavigate(string regionName, string viewName, NavigationParameters parameters = null)
        {
            var region = _regions[regionName];
            region.Dispatcher.Invoke(() =>
            {
                // Views are found by simple type name and one instance is kept per name; Prism
                // resolves views from its container and checks IsNavigationTarget before reusing
                // one.
                if (!_views.TryGetValue(viewName, out var view))
                {
                    var type = Assembly.GetEntryAssembly()!.GetTypes()
                        .First(t => t.Name == viewName && typeof(FrameworkElement).IsAssignableFrom(t));
                    view = (FrameworkElement)Activator.CreateInstance(type);
                    _views[viewName] = view;
                }
                region.Content = view;
                (view.DataContext as INavigationAware)?.OnNavigatedTo(new NavigationContext(parameters));
            });
        }
    }
}

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireChanged));

        public static bool GetAutoWireViewModel(DependencyObject obj) => (bool)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool value) => obj.SetValue(AutoWireViewModelProperty, value);

        private static void OnAutoWireChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement view) || !(bool)e.NewValue) return;
            var viewType = view.GetType();
            // Here the last namespace part is dropped, "ViewModel" is always appended and a
            // missing type throws; Prism swaps ".Views." for ".ViewModels.", appends only "Model"
            // to names ending in View, and leaves the DataContext unset when nothing matches.
            var root = viewType.Namespace!.Substring(0, viewType.Namespace.LastIndexOf('.'));
            var vmType = viewType.Assembly.GetType(root + ".ViewModels." + viewType.Name + "ViewModel", true);
            var withRegions = vmType.GetConstructor(new[] { typeof(IRegionManager) });
            view.DataContext = withRegions != null
                ? withRegions.Invoke(new object[] { RegionManager.Current })
                : Activator.CreateInstance(vmType);
        }
    }
}
