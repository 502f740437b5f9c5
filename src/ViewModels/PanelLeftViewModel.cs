/*
 * Backs a panel of switches. Each bool property is set through binding, and the matching command
 * copies that value into the static ScanConfigParam or ScanWorkingParam settings, then writes a
 * debug log line. The commands read the property at the moment they run, so the bound value has to
 * be updated before the command fires. The normal-parcel switch is the one value stored inverted,
 * and it goes to ScanWorkingParam rather than ScanConfigParam.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using TorviTro.Scan.Common.Config;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.ViewModels
{
    /// <summary>
    /// 类描述: PanelLeft视图模型
    /// 创建时间: 2021/1/29
    /// </summary>
    public class PanelLeftViewModel : BindableBase
    {
        /// <summary>
        /// Plain bindable text values; nothing in this class assigns them, so they show only what a
        /// view or other code sets.
        /// </summary>
        private string _platId;
        private string _workerNumber;

        /// <summary>
        /// Switch states bound to the view; changing one alone leaves the shared settings untouched
        /// until its command runs.
        /// </summary>
        private bool _isManualScan;
        private bool _isWeight;
        private bool _isVolume;
        private bool _isNormalParcel;
        private bool _isRepeatValid;

        private readonly IRegionManager _region;
        /// <summary>
        /// Each command is created on first access through ??= and reused afterwards, so the view
        /// always binds to the same instance.
        /// </summary>
        private DelegateCommand _manualScanSwitchCommand;
        private DelegateCommand _weightSwitchCommand;
        private DelegateCommand _volumeSwitchCommand;
        private DelegateCommand _normalParcelSwitchCommand;
        private DelegateCommand _repeatValidSwitchCommand;

        public string PlatId
        {
            get => _platId;
            set => SetProperty(ref _platId, value);
        }

        public string WorkerNumber
        {
            get => _workerNumber;
            set => SetProperty(ref _workerNumber, value);
        }
        public bool IsManualScan
        {
            get => _isManualScan;
            set => SetProperty(ref _isManualScan, value);
        }
        public bool IsWeight
        {
            get => _isWeight;
            set => SetProperty(ref _isWeight, value);
        }
        public bool IsVolume
        {
            get => _isVolume;
            set => SetProperty(ref _isVolume, value);
        }
        public bool IsNormalParcel
        {
            get => _isNormalParcel;
            set => SetProperty(ref _isNormalParcel, value);
        }
        public bool IsRepeatValid
        {
            get => _isRepeatValid;
            set => SetProperty(ref _isRepeatValid, value);
        }
        public PanelLeftViewModel(IRegionManager regionManager)
        {
            _region = regionManager;
        }

        #region 配置开关事件

        /// <summary>
        /// 手动输入条码事件切换
        /// </summary>
        public DelegateCommand ManualScanSwitchCommand =>
            _manualScanSwitchCommand ??= new DelegateCommand(ManualScanSwitch);

        private void ManualScanSwitch()
        {
            // Copies the current switch state into the global setting, where other code reading
            // ScanConfigParam sees it.
            ScanConfigParam.IsManualScanEnable = IsManualScan;

            // Logs the method name with the state as text, e.g. "True".
            Logger.LogDebug(nameof(ManualScanSwitch), IsManualScan.ToString());
        }

        /// <summary>
        /// 称重事件切换
        /// </summary>
        public DelegateCommand WeightSwitchCommand =>
            _weightSwitchCommand ??= new DelegateCommand(WeightSwitch);

        private void WeightSwitch()
        {
            // Same pattern as the manual-scan switch: the bound value goes straight into the
            // global weighing setting.
            ScanConfigParam.IsWeightEnable = IsWeight;

            Logger.LogDebug(nameof(WeightSwitch), IsWeight.ToString());
        }

        /// <summary>
        /// 测量事件切换
        /// </summary>
        public DelegateCommand VolumeSwitchCommand =>
            _volumeSwitchCommand ??= new DelegateCommand(VolumeSwitch);

        private void VolumeSwitch()
        {
            // Same pattern for the volume setting: the bound value is copied unchanged.
            ScanConfigParam.IsVolumeEnable = IsVolume;

            Logger.LogDebug(nameof(VolumeSwitch), IsVolume.ToString());
        }

        /// <summary>
        /// 非普件事件切换
        /// </summary>
        public DelegateCommand NormalParcelSwitchCommand =>
            _normalParcelSwitchCommand ??= new DelegateCommand(NormalParcelSwitch);

        private void NormalParcelSwitch()
        {
            // Stored inverted: a checked switch (IsNormalParcel true) sets IsNormalParcelEnable to
            // false, and the log line below records the switch state, not the stored value.
            ScanWorkingParam.IsNormalParcelEnable = !IsNormalParcel;

            Logger.LogDebug(nameof(NormalParcelSwitch), IsNormalParcel.ToString());
        }

        /// <summary>
        /// 重复运单有效事件切换
        /// </summary>
        public DelegateCommand RepeatValidSwitchCommand =>
            _repeatValidSwitchCommand ??= new DelegateCommand(RepeatValidSwitch);

        private void RepeatValidSwitch()
        {
            // Stored as shown: a checked switch sets IsRepeatValid to true.
            ScanConfigParam.IsRepeatValid = IsRepeatValid;

            Logger.LogDebug(nameof(RepeatValidSwitch), IsRepeatValid.ToString());
        }
        #endregion
    }
}
