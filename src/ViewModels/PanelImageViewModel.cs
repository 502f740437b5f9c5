/*
 * Keeps the region manager passed to its constructor and exposes no bindable properties or
 * commands of its own.
 */
using Prism.Mvvm;
using Prism.Regions;

namespace TorviTro.Scan.ViewModels
{
    /// <summary>
    /// 类描述: PanelImage视图模型
    /// 创建时间: 2021/1/29
    /// </summary>
    public class PanelImageViewModel : BindableBase
    {
        private readonly IRegionManager _region;

        public PanelImageViewModel(IRegionManager regionManager)
        {
            _region = regionManager;
        }
    }
}
