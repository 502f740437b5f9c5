/*
 * Holds the scan station's configuration as process-wide static fields, each exposed by a static
 * property. Every getter calls CheckIfSynced before returning its field, and every setter stores
 * the value with no check and no side effect. Reads are meant to come after IsSynced is set to
 * true. Before that a read still returns the field, usually its type default, but also queues a
 * message box on the UI thread naming the property. IsSynced and IsConfigUpdate are the only
 * properties whose getters skip the check.
 */
using HandyControl.Controls;
using TorviTro.Net.Tcp;
using TorviTro.Scan.Common.Bean;
using TorviTroCommon.Common.Common;

namespace TorviTro.Scan.Common.Config
{
    /// <summary>
    /// 扫码站的所有参数的同步方案与WorkingParam不同, 需要程序重启才可更改. 自身不会实时改变
    /// 注意为了同步方便, 这些参数都需要添加:  public static xxx
    /// </summary>
    public class ScanConfigParam
    {
        /// <summary>
        /// 相同称重间隔次数
        /// </summary>
        private static int _sameWeightCount;
        /// <summary>
        /// 是否允许手动扫描
        /// </summary>
        private static bool _isManualScanEnable;
        /// <summary>
        /// 是否允许过磅称重
        /// </summary>
        private static bool _isWeightEnable;
        /// <summary>
        /// 是否允许测体积
        /// </summary>
        private static bool _isVolumeEnable;
        /// <summary>
        /// 是否为测试模式
        /// </summary>
        private static bool _isTest;
        /// <summary>
        /// 是否允许重复提交
        /// </summary>
        private static bool _isRepeatValid;
        /// <summary>
        /// 重复扫描次数
        /// </summary>
        private static int _repeatScanNum;
        /// <summary>
        /// 平台站点唯一键(目前只有中控需要)
        /// </summary>
        private static string _platId;
        /// <summary>
        /// 当前工作磁盘盘符
        /// </summary>
        private static string _diskName;
        /// <summary>
        /// 本地图片地址
        /// </summary>
        private static string _localPicDir;
        /// <summary>
        /// 设备条码参数
        /// </summary>
        private static string _deviceBarcodeParams;

        /// <summary>
        /// 设备体积参数
        /// </summary>
        private static string _deviceVolumeParams;

        /// <summary>
        /// 设备称重参数
        /// </summary>
        private static string _deviceWeightParams;

        /// <summary>
        /// Ftp上传设备
        /// </summary>
        private static FtpInfo _ftp;

        /// <summary>
        /// 业务服务器配置项
        /// </summary>
        private static NetConfigBean _tcp;
        /// <summary>
        /// 是否上传图片
        /// </summary>
        private static bool _isImageUpload;
        /// <summary>
        /// 相同重量补偿
        /// </summary>
        private static double _sameWeightErrorCompensation;
        /// <summary>
        /// 是否空闲自动补传
        /// </summary>
        private static bool _isUploadByFree;
        /// <summary>
        /// 上传后是否关机
        /// </summary>
        private static bool _isShutdownAfterUploaded;
        /// <summary>
        /// 扫描模式
        /// </summary>
        private static ScanModelEnum _scanModel;
        /// <summary>
        /// 上传模式
        /// </summary>
        private static UploadModelEnum _uploadModel;
        /// <summary>
        /// 条码设备类型
        /// </summary>
        private static BarcodeDeviceTypeEnum _barcodeDeviceType;
        /// <summary>
        /// 称重设备类型
        /// </summary>
        private static WeightDeviceTypeEnum _weightDeviceType;
        /// <summary>
        /// 体积设备类型
        /// </summary>
        private static VolumeDeviceTypeEnum _volumeDeviceType;
        /// <summary>
        /// 默认体积值
        /// </summary>
        private static string _defaultVolumeValue;
        /// <summary>
        /// 相同体积间隔次数
        /// </summary>
        private static int _sameVolumeCount;
        /// <summary>
        /// 相同体积补偿
        /// </summary>
        private static double _sameVolumeErrorCompensation;
        /// <summary>
        /// 体积延时时间
        /// </summary>
        private static int _volumeDelayTime;
        /// <summary>
        /// 重量限制
        /// </summary>
        private static string _weightLimits;
        /// <summary>
        /// 体积限制
        /// </summary>
        private static string _volumeLimits;

        /// <summary>
        /// 图片名称规则
        /// </summary>
        private static string _imageNameRule;

        /// <summary>
        /// 是否提示
        /// </summary>
        private static bool _isRemindEnable;

        /// <summary>
        /// 提示框大小
        /// </summary>
        private static int[] _remindSize;

        /// <summary>
        /// 提示间隔
        /// </summary>
        private static double _remindCycle;

        /// <summary>
        /// 提示内容
        /// </summary>
        private static string _remindContent;

        /// <summary>
        /// 提示内容颜色
        /// </summary>
        private static string _remindContentColor;

        /// <summary>
        /// 提示背景颜色
        /// </summary>
        private static string _remindContentBackground;

        /// <summary>
        /// 是否中断执行
        /// </summary>
        private static bool _remindBrokeExecute;

        /// <summary>
        /// 显示时间
        /// </summary>
        private static long _remindShowTimes;

        /// <summary>
        /// 加载进度条
        /// </summary>
        private static bool _remindLoadingShow;

        /// <summary>
        /// 关闭按钮显示
        /// </summary>
        private static bool _remindCloseBtnShow;
        /// <summary>
        /// 任意位置关闭
        /// </summary>
        private static bool _remindCloseAnywhere;


        /// <summary>
        /// The one flag every other getter tests through CheckIfSynced. No setter in this class
        /// touches it, so it stays false, and the warnings keep appearing, until true is assigned
        /// to it directly.
        /// </summary>
        public static bool IsSynced { get; set; }

        /// <summary>
        /// A plain flag with no sync check; nothing in this class reads or writes it.
        /// </summary>
        public static bool IsConfigUpdate { get; set; }

        /// <summary>
        /// Every property from here on follows one pattern: the getter warns through CheckIfSynced
        /// when IsSynced is false and then returns the field anyway. Unset, this int reads 0.
        /// </summary>
        public static int SameWeightCount
        {
            get
            {
                CheckIfSynced(nameof(SameWeightCount));
                return _sameWeightCount;
            }
            // Setters do not mark anything as synced, so assigning all of these properties still
            // leaves every read warning until IsSynced itself becomes true.
            set => _sameWeightCount = value;
        }

        /// <summary>
        /// 是否允许手动扫描
        /// </summary>
        public static bool IsManualScanEnable
        {
            // Unset it reads false, so an early read both warns and reports manual scanning as
            // off.
            get
            {
                CheckIfSynced(nameof(IsManualScanEnable));
                return _isManualScanEnable;
            }
            set => _isManualScanEnable = value;
        }

        /// <summary>
        /// 是否允许过胎称重
        /// </summary>
        public static bool IsWeightEnable
        {
            // Like the other bool flags, an unsynced read yields false after the warning rather
            // than failing.
            get
            {
                CheckIfSynced(nameof(IsWeightEnable));
                return _isWeightEnable;
            }
            set => _isWeightEnable = value;
        }

        /// <summary>
        /// 是否允许三摄体积相机
        /// </summary>
        public static bool IsVolumeEnable
        {
            // Unset it reads false, and a caller has no way to tell that apart from a configured
            // false.
            get
            {
                CheckIfSynced(nameof(IsVolumeEnable));
                return _isVolumeEnable;
            }
            set => _isVolumeEnable = value;
        }
        /// <summary>
        /// 是否为测试模式
        /// </summary>
        public static bool IsTest
        {
            // Defaults to false, so before sync the station reads as not in test mode.
            get
            {
                CheckIfSynced(nameof(IsTest));
                return _isTest;
            }
            set => _isTest = value;
        }

        /// <summary>
        /// 是否允许重复提交
        /// </summary>
        public static bool IsRepeatValid
        {
            // Sent as repeatValid in ScanServerMsgSender.SendBarcodeRequest, where it goes into
            // the JSON as a boolean value rather than as text like most other fields.
            get
            {
                CheckIfSynced(nameof(IsRepeatValid));
                return _isRepeatValid;
            }
            set => _isRepeatValid = value;
        }
        /// <summary>
        /// 重复扫描次数
        /// </summary>
        public static int RepeatScanNum
        {
            // An int with no range check in the setter; unset it reads 0.
            get
            {
                CheckIfSynced(nameof(RepeatScanNum));
                return _repeatScanNum;
            }
            set => _repeatScanNum = value;
        }

        /// <summary>
        /// 平台站点唯一键(目前只有中控需要)
        /// </summary>
        public static string PlatId
        {
            // Every request in ScanServerMsgSender reads this, so sending before sync both queues
            // this warning and sends a null platform key, which the JSON writes as null.
            get
            {
                CheckIfSynced(nameof(PlatId));
                return _platId;
            }
            set => _platId = value;
        }

        /// <summary>
        /// 当前工作磁盘盘符
        /// </summary>
        public static string DiskName
        {
            // A string that reads null, not empty, until set.
            get
            {
                CheckIfSynced(nameof(DiskName));
                return _diskName;
            }
            set => _diskName = value;
        }

        /// <summary>
        /// 本地图片地址
        /// </summary>
        public static string LocalPicDir
        {
            // Null until set; the getter does not check that the folder exists or add a trailing
            // separator.
            get
            {
                CheckIfSynced(nameof(LocalPicDir));
                return _localPicDir;
            }
            set => _localPicDir = value;
        }

        /// <summary>
        /// 设备条码参数
        /// </summary>
        public static string DeviceBarcodeParams
        {
            // Kept as one raw string; nothing here parses or validates it, and it reads null until
            // set.
            get
            {
                CheckIfSynced(nameof(DeviceBarcodeParams));
                return _deviceBarcodeParams;
            }
            set => _deviceBarcodeParams = value;
        }

        /// <summary>
        /// 设备体积参数
        /// </summary>
        public static string DeviceVolumeParams
        {
            // Same raw-string pattern as DeviceBarcodeParams.
            get
            {
                CheckIfSynced(nameof(DeviceVolumeParams));
                return _deviceVolumeParams;
            }
            set => _deviceVolumeParams = value;
        }

        /// <summary>
        /// 设备称重参数
        /// </summary>
        public static string DeviceWeightParams
        {
            // Same raw-string pattern; null until set.
            get
            {
                CheckIfSynced(nameof(DeviceWeightParams));
                return _deviceWeightParams;
            }
            set => _deviceWeightParams = value;
        }

        /// <summary>
        /// Ftp上传设备
        /// </summary>
        public static FtpInfo Ftp
        {
            // This field starts null even though a new FtpInfo carries its own initial host, port
            // 21 and folder, so reading Ftp.FtpHost before a set throws NullReferenceException in
            // the caller after CheckIfSynced has run.
            get
            {
                CheckIfSynced(nameof(Ftp));
                return _ftp;
            }
            set => _ftp = value;
        }

        /// <summary>
        /// 业务服务器配置项
        /// </summary>
        public static NetConfigBean Tcp
        {
            // Null until set, as with Ftp; the getter hands the same shared NetConfigBean instance
            // to every reader.
            get
            {
                CheckIfSynced(nameof(Tcp));
                return _tcp;
            }
            set => _tcp = value;
        }
        /// <summary>
        /// 是否上传图片
        /// </summary>
        public static bool IsImageUpload
        {
            // Unset it reads false, the same as a configured false.
            get
            {
                CheckIfSynced(nameof(IsImageUpload));
                return _isImageUpload;
            }
            set => _isImageUpload = value;
        }

        /// <summary>
        /// 相同重量补偿
        /// </summary>
        public static double SameWeightErrorCompensation
        {
            // A double that reads 0.0 until set; nothing here limits its sign or size.
            get
            {
                CheckIfSynced(nameof(SameWeightErrorCompensation));
                return _sameWeightErrorCompensation;
            }
            set => _sameWeightErrorCompensation = value;
        }

        /// <summary>
        /// 是否空闲自动补传
        /// </summary>
        public static bool IsUploadByFree
        {
            // Reads false until set.
            get
            {
                CheckIfSynced(nameof(IsUploadByFree));
                return _isUploadByFree;
            }
            set => _isUploadByFree = value;
        }

        /// <summary>
        /// 上传后是否关机
        /// </summary>
        public static bool IsShutdownAfterUploaded
        {
            // Reads false until set, so an unsynced read never reports that shutdown is wanted.
            get
            {
                CheckIfSynced(nameof(IsShutdownAfterUploaded));
                return _isShutdownAfterUploaded;
            }
            set => _isShutdownAfterUploaded = value;
        }

        /// <summary>
        /// 扫描模式
        /// </summary>
        public static ScanModelEnum ScanModel
        {
            // Unset this reads as 0, which names no ScanModelEnum member because Scan1 starts at
            // 1, so a switch on it falls to its default branch.
            get
            {
                CheckIfSynced(nameof(ScanModel));
                return _scanModel;
            }
            set => _scanModel = value;
        }

        /// <summary>
        /// 上传模式
        /// </summary>
        public static UploadModelEnum UploadModel
        {
            // Unset this reads as Local, the member with value 0, so an unsynced read cannot be
            // told apart from a configured Local.
            get
            {
                CheckIfSynced(nameof(UploadModel));
                return _uploadModel;
            }
            set => _uploadModel = value;
        }

        /// <summary>
        /// 条码设备类型
        /// </summary>
        public static BarcodeDeviceTypeEnum BarcodeDeviceType
        {
            // Reads as BarcodeDeviceTypeEnum.Local (0) until set, like UploadModel.
            get
            {
                CheckIfSynced(nameof(BarcodeDeviceType));
                return _barcodeDeviceType;
            }
            set => _barcodeDeviceType = value;
        }

        /// <summary>
        /// 称重设备类型
        /// </summary>
        public static WeightDeviceTypeEnum WeightDeviceType
        {
            // Reads as WeightDeviceTypeEnum.Local (0) until set.
            get
            {
                CheckIfSynced(nameof(WeightDeviceType));
                return _weightDeviceType;
            }
            set => _weightDeviceType = value;
        }

        /// <summary>
        /// 体积设备类型
        /// </summary>
        public static VolumeDeviceTypeEnum VolumeDeviceType
        {
            // Reads as VolumeDeviceTypeEnum.Local (0) until set.
            get
            {
                CheckIfSynced(nameof(VolumeDeviceType));
                return _volumeDeviceType;
            }
            set => _volumeDeviceType = value;
        }
        /// <summary>
        /// 默认体积值
        /// </summary>
        public static string DefaultVolumeValue
        {
            // Kept as a string; reads null until set, unlike PacketInfo.Volume, which starts as
            // "0".
            get
            {
                CheckIfSynced(nameof(DefaultVolumeValue));
                return _defaultVolumeValue;
            }
            set => _defaultVolumeValue = value;
        }

        /// <summary>
        /// 相同体积间隔次数
        /// </summary>
        public static int SameVolumeCount
        {
            // An int that reads 0 until set, with the same unchecked setter as SameWeightCount.
            get
            {
                CheckIfSynced(nameof(SameVolumeCount));
                return _sameVolumeCount;
            }
            set => _sameVolumeCount = value;
        }

        /// <summary>
        /// 相同体积补偿
        /// </summary>
        public static double SameVolumeErrorCompensation
        {
            // A double that reads 0.0 until set.
            get
            {
                CheckIfSynced(nameof(SameVolumeErrorCompensation));
                return _sameVolumeErrorCompensation;
            }
            set => _sameVolumeErrorCompensation = value;
        }

        /// <summary>
        /// 体积延时时间
        /// </summary>
        public static int VolumeDelayTime
        {
            // An int with no unit given in this class; reads 0 until set.
            get
            {
                CheckIfSynced(nameof(VolumeDelayTime));
                return _volumeDelayTime;
            }
            set => _volumeDelayTime = value;
        }

        /// <summary>
        /// 重量限制
        /// </summary>
        public static string WeightLimits
        {
            // Kept as one unparsed string; reads null until set.
            get
            {
                CheckIfSynced(nameof(WeightLimits));
                return _weightLimits;
            }
            set => _weightLimits = value;
        }

        /// <summary>
        /// 体积限制
        /// </summary>
        public static string VolumeLimits
        {
            // Same unparsed-string pattern as WeightLimits.
            get
            {
                CheckIfSynced(nameof(VolumeLimits));
                return _volumeLimits;
            }
            set => _volumeLimits = value;
        }
        /// <summary>
        /// 图片名称规则
        /// </summary>
        public static string ImageNameRule
        {
            // A string returned as stored; null until set.
            get
            {
                CheckIfSynced(nameof(ImageNameRule));
                return _imageNameRule;
            }
            set => _imageNameRule = value;
        }

        /// <summary>
        /// 是否提示
        /// </summary>
        public static bool IsRemindEnable
        {
            // Reads false until set.
            get
            {
                CheckIfSynced(nameof(IsRemindEnable));
                return _isRemindEnable;
            }
            set => _isRemindEnable = value;
        }

        /// <summary>
        /// 提示框大小
        /// </summary>
        public static int[] RemindSize
        {
            // Arrays are returned by reference, so changing an element through this getter changes
            // the value every later reader sees. It reads null until set, and no length is
            // enforced.
            get
            {
                CheckIfSynced(nameof(RemindSize));
                return _remindSize;
            }
            set => _remindSize = value;
        }

        /// <summary>
        /// 提示间隔
        /// </summary>
        public static double RemindCycle
        {
            // A double that reads 0.0 until set.
            get
            {
                CheckIfSynced(nameof(RemindCycle));
                return _remindCycle;
            }
            set => _remindCycle = value;
        }

        /// <summary>
        /// 提示内容
        /// </summary>
        public static string RemindContent
        {
            // Null until set.
            get
            {
                CheckIfSynced(nameof(RemindContent));
                return _remindContent;
            }
            set => _remindContent = value;
        }

        /// <summary>
        /// 提示内容颜色
        /// </summary>
        public static string RemindContentColor
        {
            // Kept as a string with no parsing or validation here; null until set.
            get
            {
                CheckIfSynced(nameof(RemindContentColor));
                return _remindContentColor;
            }
            set => _remindContentColor = value;
        }

        /// <summary>
        /// 提示背景颜色
        /// </summary>
        public static string RemindContentBackground
        {
            // Same unparsed colour string as RemindContentColor.
            get
            {
                CheckIfSynced(nameof(RemindContentBackground));
                return _remindContentBackground;
            }
            set => _remindContentBackground = value;
        }

        /// <summary>
        /// 是否中断执行
        /// </summary>
        public static bool RemindBrokeExecute
        {
            // Reads false until set.
            get
            {
                CheckIfSynced(nameof(RemindBrokeExecute));
                return _remindBrokeExecute;
            }
            set => _remindBrokeExecute = value;
        }

        /// <summary>
        /// 显示时间
        /// </summary>
        public static long RemindShowTimes
        {
            // A long that reads 0 until set; no unit is given in this class.
            get
            {
                CheckIfSynced(nameof(RemindShowTimes));
                return _remindShowTimes;
            }
            set => _remindShowTimes = value;
        }

        /// <summary>
        /// 加载进度条
        /// </summary>
        public static bool RemindLoadingShow
        {
            // Reads false until set.
            get
            {
                CheckIfSynced(nameof(RemindLoadingShow));
                return _remindLoadingShow;
            }
            set => _remindLoadingShow = value;
        }

        /// <summary>
        /// 关闭按钮显示
        /// </summary>
        public static bool RemindCloseBtnShow
        {
            // Reads false until set.
            get
            {
                CheckIfSynced(nameof(RemindCloseBtnShow));
                return _remindCloseBtnShow;
            }
            set => _remindCloseBtnShow = value;
        }
        /// <summary>
        /// 任意位置关闭
        /// </summary>
        public static bool RemindCloseAnywhere
        {
            // Reads false until set.
            get
            {
                CheckIfSynced(nameof(RemindCloseAnywhere));
                return _remindCloseAnywhere;
            }
            set => _remindCloseAnywhere = value;
        }

        /// <summary>
        /// 检查参数是否已经同步
        /// </summary>
        private static void CheckIfSynced(string paramName)
        {
            // Only the flag is tested, not whether each field was assigned, so once IsSynced is
            // true a property that was never set returns its type default with no warning.
            if (!IsSynced)
            {
                // The box goes through Execute.OnUiThread so a getter read off the UI thread can
                // still show it, and the getter returns its field right after this call either
                // way.
                Execute.OnUiThread(() =>
                {
                    // Each unsynced read queues its own box, so reading ten properties before sync
                    // gives ten boxes, each naming its property through nameof.
                    MessageBox.Show(paramName + " 参数未初始化， 请注意检查");
                }, false);
                
            }
        }
    }
}
