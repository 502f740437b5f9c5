using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TorviTro.Scan.Common.Bean
{
    /// <summary>
    /// 画面上数据封装
    /// </summary>
    public class PacketInfo
    {
        /// <summary>
        /// 本次扫描数据唯一键 - 多处自动获取赋值, 尽量不要初始化赋值
        /// </summary>
        public string Uuid { get; set; }

        /// <summary>
        /// 本件条码号 - 多处自动获取赋值, 尽量不要初始化赋值
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// 附加条码号列表(只是用于避免收件不在分调隔口不知道咋整, 可能会被废弃)
        /// </summary>
        public List<string> BarcodeList { get; set; } = new List<string>();

        /// <summary>
        /// 照片1 - 多处自动获取赋值, 尽量不要初始化赋值
        /// </summary>
        public BitmapSource ImageData1 { get; set; }

        /// <summary>
        /// 照片2 - 多处自动获取赋值, 尽量不要初始化赋值
        /// </summary>
        public BitmapSource ImageData2 { get; set; }

        /// <summary>面单的坐标范围 - 多处自动获取赋值, 尽量不要初始化赋值  为了区分多面单条码保存的集合</summary>
        public List<Point[]> Area { get; set; }

        /// <summary>
        /// 称重大小(默认设置为0 - 不要初始化赋值)
        /// </summary>
        public string Weight { get; set; } = "0";

        /// <summary>
        /// 长 -(默认设置为0 - 不要初始化赋值)
        /// </summary>
        public string Length { get; set; } = "0";

        /// <summary>
        /// 宽 -(默认设置为0 - 不要初始化赋值)
        /// </summary>
        public string Width { get; set; } = "0";

        /// <summary>
        /// 高 -(默认设置为0 - 不要初始化赋值)
        /// </summary>
        public string Height { get; set; } = "0";

        /// <summary>
        /// 体积 -(默认设置为0 - 不要初始化赋值)
        /// </summary>
        public string Volume { get; set; } = "0";

        /// <summary>
        /// 扫描时间 - 多处自动获取赋值, 尽量不要初始化赋值
        /// </summary>
        public DateTime ReceiveTime { get; set; }

        /// <summary>
        /// 是否上传 - 在同步到数据库前未上传, 在同步到后置为上传
        /// </summary>
        public bool IsUploaded { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// Each new instance is one scan record and gets its own key here. Weight, Length, Width,
        /// Height and Volume start as "0" and are sent as those strings unless a device fills them.
        /// </summary>
        public PacketInfo()
        {
            // Format "N" gives 32 hex digits with no hyphens. This value becomes the uuid field of
            // the scanned-parcel message.
            Uuid = System.Guid.NewGuid().ToString("N");
        }
    }
}
