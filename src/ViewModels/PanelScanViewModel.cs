/*
 * On navigation into this view, reads a "Username" parameter if one is present, stores it as the
 * worker number in the shared ScanWorkingParam and marks the session as logged in. Navigation
 * without that key leaves both values unchanged, including any earlier login state.
 */
using Prism.Mvvm;
using Prism.Regions;
using TorviTro.Core.Base;
using TorviTro.Scan.Common.Config;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.ViewModels
{
    public class PanelScanViewModel : RegionViewModelBase
    {
        public PanelScanViewModel(IRegionManager regionManager) : base(regionManager)
        {
        }

        /// <summary>
        /// 导航完成时间
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.ContainsKey("Username"))
            {
                var workerNumber = navigationContext.Parameters.GetValue<string>("Username");
                ScanWorkingParam.WorkerNumber = workerNumber;
                ScanWorkingParam.IsLoggedIn = true;
            }
        }
    }
}
