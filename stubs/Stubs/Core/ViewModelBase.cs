// Stand-in for the maker's TorviTro.Core view-model bases.
using Prism.Mvvm;
using Prism.Regions;

namespace TorviTro.Core.Base
{
    public abstract class ViewModelBase : BindableBase
    {
    }

    public abstract class RegionViewModelBase : ViewModelBase, INavigationAware
    {
        protected RegionViewModelBase(IRegionManager regionManager)
        {
            RegionManager = regionManager;
        }

        protected IRegionManager RegionManager { get; }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
