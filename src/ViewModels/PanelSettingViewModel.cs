/*
 * Provides two settings objects for binding, basic scan options and program connection settings.
 * Both are filled in the constructor with fixed literal values rather than loaded from
 * ScanConfigParam or any stored configuration.
 */
using Prism.Mvvm;
using Prism.Regions;

namespace TorviTro.Scan.ViewModels
{
    /// <summary>
    /// 类描述: PanelSetting视图模型
    /// 创建时间: 2021/1/29
    /// </summary>
    public class PanelSettingViewModel : BindableBase
    {
        /// <summary>
        /// Assigned only in the constructor here; replacing either one through its property raises
        /// change notification, so bound views pick up the new object.
        /// </summary>
        private BasicConfigModel _config1Model;
        private ProgramConfigModel _config2Model;
        private readonly IRegionManager _region;

        public BasicConfigModel Config1Model
        {
            get => _config1Model;
            set => SetProperty(ref _config1Model, value);
        }

        public ProgramConfigModel Config2Model
        {
            get => _config2Model;
            set => SetProperty(ref _config2Model, value);
        }
        
        public PanelSettingViewModel(IRegionManager regionManager)
        {
            _region = regionManager;
            // Defaults: a SameWeightCount of 10 and test mode on, with manual scan, weighing,
            // volume, repeat-valid and every upload switch off; image names are built from
            // barcode, uuid and date placeholders.
            Config1Model = new BasicConfigModel()
            {
                PlatId = "",
                SameWeightCount = 10,
                IsManualScanEnable = false,
                IsWeightEnable = false,
                IsVolumeEnable = false,
                IsTest = true,
                IsRepeatValid = false,
                IsImageUpload = false,

                DiskName = "",
                LocalPicDir = "",
                IsUploadByFree = false,
                IsShutdownAfterUploaded = false,
                ImageNameRule = "{barcode}_{uuid}_{yyyy}{MM}{dd}"
            };
            // Connection fields start empty, with both ports set to 0 and reconnection off.
            Config2Model = new ProgramConfigModel()
            {
                ServerName = "",
                ServerIp = "",
                ServerPort = 0,
                Reconnection = false,
                FtpHost = "",
                FtpPort = 0,
                PicBasePath = "",
                FtpUser = "",
                FtpPwd = ""
            };
        }
    }
}
