/*
 * Defines the numbered choices for scan mode, upload mode, the barcode, weight and volume device
 * types, and device status, each member tagged with a DescriptionAttribute text. In every
 * device-type and upload enum Local is 0, so an unset field of one of those types reads as Local.
 */
using System.ComponentModel;

namespace TorviTro.Scan.Common.Bean
{
    /// <summary>
    /// 扫描模式枚举
    /// </summary>
    public enum ScanModelEnum
    {
        /// <summary>
        /// Members start at 1, so default(ScanModelEnum), value 0, matches no named member.
        /// </summary>
        [Description("扫描模式1")]
        Scan1 = 1,
        [Description("扫描模式2")]
        Scan2 = 2,
        [Description("扫描模式3")]
        Scan3 = 3,
        [Description("扫描模式4")]
        Scan4 = 4,
        [Description("扫描模式5")]
        Scan5 = 5,
    }
    
    /// <summary>
    /// 上传模式枚举
    /// </summary>
    public enum UploadModelEnum
    {
        [Description("上传模式0")]
        Local = 0,
        [Description("上传模式1")]
        Ftp = 1,
    }

    /// <summary>
    /// 条码设备类型枚举
    /// </summary>
    public enum BarcodeDeviceTypeEnum
    {
        [Description("条码设备类型0")]
        Local = 0,
        [Description("条码设备类型1")]
        Dh = 1,
        [Description("条码设备类型2")]
        Hk = 2,
    }
    /// <summary>
    /// 称重设备类型枚举
    /// </summary>
    public enum WeightDeviceTypeEnum
    {
        [Description("称重设备类型0")]
        Local = 0,
        [Description("称重设备类型1")]
        Df = 1,
    }
    /// <summary>
    /// 体积设备类型枚举
    /// </summary>
    public enum VolumeDeviceTypeEnum
    {
        [Description("体积设备类型0")]
        Local = 0,
        [Description("体积设备类型1")]
        Hk=1,
    }

    /// <summary>
    /// 设备状态枚举
    /// </summary>
    public enum DeviceStatusEnum
    {
        /// <summary>
        /// DisConnect sits below Invalid, so this enum's default value 0 is Invalid.
        /// </summary>
        [Description("断开")]
        DisConnect = -1,
        [Description("无效")]
        Invalid = 0,
        [Description("等待")]
        Waiting = 1,
        [Description("扫描中")]
        Scanning = 2,
    }
}
