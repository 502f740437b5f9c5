/*
 * Holds the basic settings page's values as bindable properties. Every setter goes through
 * SetProperty, which stores the value and raises PropertyChanged only when the new value differs
 * from the old. The class only holds values: it neither reads nor writes the settings file, and no
 * property changes another.
 */
using Prism.Mvvm;

namespace TorviTro.Scan.ViewModels
{
    /// <summary>
    /// 设置页左侧: 站点与扫描参数
    /// </summary>
    public class BasicConfigModel : BindableBase
    {
        /// <summary>
        /// Fields start at CLR defaults until assigned: null for strings, 0 for numbers and false
        /// for flags.
        /// </summary>
        private string _platId;
        private int _sameWeightCount;
        /// <summary>
        /// No range check is made, so negative or zero compensation values are held as given.
        /// </summary>
        private double _sameWeightErrorCompensation;
        private bool _isManualScanEnable;
        private bool _isWeightEnable;
        private bool _isVolumeEnable;
        /// <summary>
        /// The default volume is kept as text, and nothing here parses it.
        /// </summary>
        private string _defaultVolumeValue;
        private int _sameVolumeCount;
        private double _sameVolumeErrorCompensation;
        private int _volumeDelayTime;
        /// <summary>
        /// Both limits are raw text, and nothing here parses or checks them, so a malformed entry
        /// is held exactly as typed.
        /// </summary>
        private string _weightLimits;
        private string _volumeLimits;
        private bool _isTest;
        private bool _isRepeatValid;
        private bool _isImageUpload;
        private string _diskName;
        private string _localPicDir;
        private bool _isUploadByFree;
        private bool _isShutdownAfterUploaded;
        private string _imageNameRule;

        /// <summary>
        /// 平台站点唯一键
        /// </summary>
        public string PlatId
        {
            get => _platId;
            // Strings are compared by value, so assigning the same text again raises no
            // PropertyChanged.
            set => SetProperty(ref _platId, value);
        }

        /// <summary>
        /// 相同称重间隔次数
        /// </summary>
        public int SameWeightCount
        {
            get => _sameWeightCount;
            // For example, setting 3 when the count is already 3 stores nothing new and raises no
            // notification.
            set => SetProperty(ref _sameWeightCount, value);
        }

        /// <summary>
        /// 相同重量补偿
        /// </summary>
        public double SameWeightErrorCompensation
        {
            get => _sameWeightErrorCompensation;
            set => SetProperty(ref _sameWeightErrorCompensation, value);
        }

        /// <summary>
        /// 是否允许手动扫描
        /// </summary>
        public bool IsManualScanEnable
        {
            get => _isManualScanEnable;
            // This flag is independent here, and switching it changes no other property of this
            // model.
            set => SetProperty(ref _isManualScanEnable, value);
        }

        /// <summary>
        /// 是否允许过磅称重
        /// </summary>
        public bool IsWeightEnable
        {
            get => _isWeightEnable;
            set => SetProperty(ref _isWeightEnable, value);
        }

        /// <summary>
        /// 是否允许测体积
        /// </summary>
        public bool IsVolumeEnable
        {
            get => _isVolumeEnable;
            set => SetProperty(ref _isVolumeEnable, value);
        }

        /// <summary>
        /// 默认体积值
        /// </summary>
        public string DefaultVolumeValue
        {
            get => _defaultVolumeValue;
            set => SetProperty(ref _defaultVolumeValue, value);
        }

        /// <summary>
        /// 相同体积间隔次数
        /// </summary>
        public int SameVolumeCount
        {
            get => _sameVolumeCount;
            set => SetProperty(ref _sameVolumeCount, value);
        }

        /// <summary>
        /// 相同体积补偿
        /// </summary>
        public double SameVolumeErrorCompensation
        {
            get => _sameVolumeErrorCompensation;
            set => SetProperty(ref _sameVolumeErrorCompensation, value);
        }

        /// <summary>
        /// 体积延时时间
        /// </summary>
        public int VolumeDelayTime
        {
            get => _volumeDelayTime;
            set => SetProperty(ref _volumeDelayTime, value);
        }

        /// <summary>
        /// 重量限制
        /// </summary>
        public string WeightLimits
        {
            get => _weightLimits;
            set => SetProperty(ref _weightLimits, value);
        }

        /// <summary>
        /// 体积限制
        /// </summary>
        public string VolumeLimits
        {
            get => _volumeLimits;
            set => SetProperty(ref _volumeLimits, value);
        }

        /// <summary>
        /// 是否为测试模式
        /// </summary>
        public bool IsTest
        {
            get => _isTest;
            set => SetProperty(ref _isTest, value);
        }

        /// <summary>
        /// 是否允许重复提交
        /// </summary>
        public bool IsRepeatValid
        {
            get => _isRepeatValid;
            set => SetProperty(ref _isRepeatValid, value);
        }

        /// <summary>
        /// 是否上传图片
        /// </summary>
        public bool IsImageUpload
        {
            get => _isImageUpload;
            // Turning this off leaves IsUploadByFree and IsShutdownAfterUploaded as they were,
            // because nothing here links them.
            set => SetProperty(ref _isImageUpload, value);
        }

        /// <summary>
        /// 当前工作磁盘盘符
        /// </summary>
        public string DiskName
        {
            get => _diskName;
            // The disk name and LocalPicDir are held separately, and neither is derived from the
            // other here.
            set => SetProperty(ref _diskName, value);
        }

        /// <summary>
        /// 本地图片地址
        /// </summary>
        public string LocalPicDir
        {
            get => _localPicDir;
            set => SetProperty(ref _localPicDir, value);
        }

        /// <summary>
        /// 是否空闲自动补传
        /// </summary>
        public bool IsUploadByFree
        {
            get => _isUploadByFree;
            set => SetProperty(ref _isUploadByFree, value);
        }

        /// <summary>
        /// 上传后是否关机
        /// </summary>
        public bool IsShutdownAfterUploaded
        {
            get => _isShutdownAfterUploaded;
            set => SetProperty(ref _isShutdownAfterUploaded, value);
        }

        /// <summary>
        /// 图片名称规则
        /// </summary>
        public string ImageNameRule
        {
            get => _imageNameRule;
            // The naming rule is free text with no format check.
            set => SetProperty(ref _imageNameRule, value);
        }
    }
}
