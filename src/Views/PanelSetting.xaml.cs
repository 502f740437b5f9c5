/*
 * Lets the user edit the scanner settings and apply them by restarting the program. On load,
 * LoadConfig copies the static ScanConfigParam values into the view model's Config1Model and
 * Config2Model, which the XAML edits. Submitting asks for confirmation and then copies the same
 * fields back in the opposite direction. It then sets IsConfigUpdate and calls
 * SystemUtil.RestartProgram. The two copy lists mirror each other field for field, so a setting
 * added to one must be added to the other, or it will either show a stale value or never be saved.
 */
using System.Windows;
using System.Windows.Controls;
using TorviTro.Language.Extension;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Common.Utils;
using TorviTro.Scan.ViewModels;
using MessageBox = HandyControl.Controls.MessageBox;

namespace TorviTro.Scan.Views
{
    public partial class PanelSetting : UserControl
    {
        /// <summary>
        /// View model taken from the XAML-set DataContext. Both LoadConfig and the submit handler
        /// read and write Config1Model and Config2Model through it.
        /// </summary>
        private PanelSettingViewModel _vm;

        public PanelSetting()
        {
            InitializeComponent();

            // The cast happens after InitializeComponent, so a DataContext assigned in XAML is
            // already present. If the DataContext is not a PanelSettingViewModel, the 'as' cast
            // yields null and the first LoadConfig access throws NullReferenceException.
            _vm = DataContext as PanelSettingViewModel;

            Loaded += OnLoaded;
        }

        /// <summary>
        /// Filling the models here rather than in the constructor means the values are re-read from
        /// ScanConfigParam each time the control is loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadConfig();

            // On a language change, OnApplyTemplate is re-run on PgLeft and PgRight so their
            // templated content is rebuilt while the edited model values stay untouched.
            LangUtil.LangChangeEvent((s, f) =>
            {
                PgLeft.OnApplyTemplate();
                PgRight.OnApplyTemplate();
            });
        }

        /// <summary>
        /// Overwrites every editable field with the current static configuration, which also
        /// discards any unsaved edits. Config1Model receives the scan, measurement, limit and
        /// local-picture settings. Config2Model receives the TCP and FTP connection settings, the
        /// scan and upload modes and the device types.
        /// </summary>
        private void LoadConfig()
        {
            _vm.Config1Model.IsManualScanEnable = ScanConfigParam.IsManualScanEnable;
            _vm.Config1Model.IsImageUpload = ScanConfigParam.IsImageUpload;
            _vm.Config1Model.IsTest = ScanConfigParam.IsTest;
            _vm.Config1Model.IsRepeatValid = ScanConfigParam.IsRepeatValid;
            _vm.Config1Model.IsVolumeEnable = ScanConfigParam.IsVolumeEnable;
            _vm.Config1Model.DefaultVolumeValue = ScanConfigParam.DefaultVolumeValue;
            _vm.Config1Model.IsWeightEnable = ScanConfigParam.IsWeightEnable;
            _vm.Config1Model.PlatId = ScanConfigParam.PlatId;
            _vm.Config1Model.SameWeightCount = ScanConfigParam.SameWeightCount;
            _vm.Config1Model.SameWeightErrorCompensation = ScanConfigParam.SameWeightErrorCompensation;
            _vm.Config1Model.SameVolumeCount = ScanConfigParam.SameVolumeCount;
            _vm.Config1Model.SameVolumeErrorCompensation = ScanConfigParam.SameVolumeErrorCompensation;
            _vm.Config1Model.VolumeDelayTime = ScanConfigParam.VolumeDelayTime;
            _vm.Config1Model.WeightLimits = ScanConfigParam.WeightLimits;
            _vm.Config1Model.VolumeLimits = ScanConfigParam.VolumeLimits;
            _vm.Config1Model.DiskName = ScanConfigParam.DiskName;
            _vm.Config1Model.LocalPicDir = ScanConfigParam.LocalPicDir;
            _vm.Config1Model.IsUploadByFree = ScanConfigParam.IsUploadByFree;
            _vm.Config1Model.IsShutdownAfterUploaded = ScanConfigParam.IsShutdownAfterUploaded;
            _vm.Config1Model.ImageNameRule = ScanConfigParam.ImageNameRule;

            // TCP and FTP values come from the nested ScanConfigParam.Tcp and ScanConfigParam.Ftp
            // objects; the mode and device-type values come from the top level.
            _vm.Config2Model.ServerName = ScanConfigParam.Tcp.ServerName;
            _vm.Config2Model.ServerIp = ScanConfigParam.Tcp.ServerIp;
            _vm.Config2Model.ServerPort = ScanConfigParam.Tcp.ServerPort;
            _vm.Config2Model.Reconnection = ScanConfigParam.Tcp.Reconnection;
            _vm.Config2Model.FtpHost = ScanConfigParam.Ftp.FtpHost;
            _vm.Config2Model.FtpPort = ScanConfigParam.Ftp.FtpPort;
            _vm.Config2Model.FtpUser = ScanConfigParam.Ftp.FtpUser;
            _vm.Config2Model.FtpPwd = ScanConfigParam.Ftp.FtpPwd;
            _vm.Config2Model.PicBasePath = ScanConfigParam.Ftp.PicBasePath;
            _vm.Config2Model.ScanModel = ScanConfigParam.ScanModel;
            _vm.Config2Model.UploadModel = ScanConfigParam.UploadModel;
            _vm.Config2Model.BarcodeDeviceType = ScanConfigParam.BarcodeDeviceType;
            _vm.Config2Model.WeightDeviceType = ScanConfigParam.WeightDeviceType;
            _vm.Config2Model.VolumeDeviceType = ScanConfigParam.VolumeDeviceType;
        }

        /// <summary>
        /// The confirmation text is looked up through LangUtil, so it follows the current language,
        /// while the caption stays the literal "Tip".
        /// </summary>
        private void BtnSubmit_OnClick(object sender, RoutedEventArgs e)
        {
            string tipMsg = LangUtil.GetLang("TipRestartConfig");

            var option = MessageBox.Show(tipMsg, "Tip", MessageBoxButton.OKCancel);

            // Any result other than OK, including closing the dialog, reloads the stored values
            // into the models. This reverts the form and writes nothing back.
            if (option != MessageBoxResult.OK)
            {
                LoadConfig();
                return;
            }

            // From here on, each model field is copied into ScanConfigParam in the same order and
            // grouping that LoadConfig reads them.
            ScanConfigParam.IsManualScanEnable = _vm.Config1Model.IsManualScanEnable;
            ScanConfigParam.IsImageUpload = _vm.Config1Model.IsImageUpload;
            ScanConfigParam.IsTest = _vm.Config1Model.IsTest;
            ScanConfigParam.IsRepeatValid = _vm.Config1Model.IsRepeatValid;
            ScanConfigParam.IsVolumeEnable = _vm.Config1Model.IsVolumeEnable;
            ScanConfigParam.DefaultVolumeValue = _vm.Config1Model.DefaultVolumeValue;
            ScanConfigParam.IsWeightEnable = _vm.Config1Model.IsWeightEnable;
            ScanConfigParam.PlatId = _vm.Config1Model.PlatId;
            ScanConfigParam.SameWeightCount = _vm.Config1Model.SameWeightCount;
            ScanConfigParam.SameWeightErrorCompensation = _vm.Config1Model.SameWeightErrorCompensation;
            ScanConfigParam.SameVolumeCount = _vm.Config1Model.SameVolumeCount;
            ScanConfigParam.SameVolumeErrorCompensation = _vm.Config1Model.SameVolumeErrorCompensation;
            ScanConfigParam.VolumeDelayTime = _vm.Config1Model.VolumeDelayTime;
            ScanConfigParam.WeightLimits = _vm.Config1Model.WeightLimits;
            ScanConfigParam.VolumeLimits = _vm.Config1Model.VolumeLimits;
            ScanConfigParam.DiskName = _vm.Config1Model.DiskName;
            ScanConfigParam.LocalPicDir = _vm.Config1Model.LocalPicDir;
            ScanConfigParam.IsUploadByFree = _vm.Config1Model.IsUploadByFree;
            ScanConfigParam.IsShutdownAfterUploaded = _vm.Config1Model.IsShutdownAfterUploaded;
            ScanConfigParam.ImageNameRule = _vm.Config1Model.ImageNameRule;

            ScanConfigParam.Tcp.ServerName = _vm.Config2Model.ServerName;
            ScanConfigParam.Tcp.ServerIp = _vm.Config2Model.ServerIp;
            ScanConfigParam.Tcp.ServerPort = _vm.Config2Model.ServerPort;
            ScanConfigParam.Tcp.Reconnection = _vm.Config2Model.Reconnection;
            ScanConfigParam.Ftp.FtpHost = _vm.Config2Model.FtpHost;
            ScanConfigParam.Ftp.FtpPort = _vm.Config2Model.FtpPort;
            ScanConfigParam.Ftp.FtpUser = _vm.Config2Model.FtpUser;
            ScanConfigParam.Ftp.FtpPwd = _vm.Config2Model.FtpPwd;
            ScanConfigParam.Ftp.PicBasePath = _vm.Config2Model.PicBasePath;
            ScanConfigParam.ScanModel = _vm.Config2Model.ScanModel;
            ScanConfigParam.UploadModel = _vm.Config2Model.UploadModel;
            ScanConfigParam.BarcodeDeviceType = _vm.Config2Model.BarcodeDeviceType;
            ScanConfigParam.WeightDeviceType = _vm.Config2Model.WeightDeviceType;
            ScanConfigParam.VolumeDeviceType = _vm.Config2Model.VolumeDeviceType;

            // The flag is raised only after every field has been copied back, and before the
            // restart call.
            ScanConfigParam.IsConfigUpdate = true;

            // Nothing after this call runs in this handler; the new values take effect through the
            // restart.
            SystemUtil.RestartProgram(this);
        }
    }
}
