using TorviTro.Scan.Service;
using TorviTro.Scan.Service.Impl;

namespace TorviTro.Scan.Common.Config
{
    /// <summary>
    /// 业务工具
    /// </summary>
    public class ServicesTool
    {
        /// <summary>
        /// 条码识别信息服务
        /// </summary>
        public static readonly IBarcodeService BarcodeService = new BarcodeServiceImpl();

        /// <summary>
        /// 上传服务
        /// </summary>
        public static readonly IUploadService UploadService = new UploadServiceImpl();

        /// <summary>
        /// 体积识别信息服务
        /// </summary>
        public static readonly IVolumeService VolumeService = new VolumeServiceImpl();

        /// <summary>
        /// 重量识别信息服务
        /// </summary>
        public static readonly IWeightService WeightService = new WeightServiceImpl();

        /// <summary>
        /// 扫描服务
        /// </summary>
        public static readonly IScanService ScanService = new ScanServiceImpl();
    }
}
