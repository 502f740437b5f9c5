// Stand-in for Prism's navigation types (Prism.Regions): parameters, context and the
// navigation-aware contract.
using System.Collections.Generic;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        void RequestNavigate(string regionName, string viewName, NavigationParameters parameters = null);
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
    }

    public class NavigationParameters
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string key, object value) => _values[key] = value;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        /// <summary>
        /// A missing key throws KeyNotFoundException here; Prism's GetValue returns default(T)
        /// instead.
        /// </summary>
        public T GetValue<T>(string key) => (T)_values[key];
    }

    public class NavigationContext
    {
        public NavigationContext(NavigationParameters parameters)
        {
            Parameters = parameters ?? new NavigationParameters();
        }

        public NavigationParameters Parameters { get; }
    }
}
