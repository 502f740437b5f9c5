using TorviTro.Scan.Common.Bean;
using System;
using System.Collections.Generic;

namespace TorviTro.Scan.Common.Config
{
    /// <summary>
    /// 扫描程序的工作参数
    /// </summary>
    public class ScanWorkingParam
    {
        /// <summary>
        /// 最近一次接收的条码数据
        /// </summary>
        public static string LastResponseBarcode { get; set; } = "";

        /// <summary>
        /// 最近一次接收的请求
        /// </summary>
        public static List<String> LastRequestBarcode = new List<String>();

        /// <summary>
        /// 登录工号
        /// </summary>
        public static string WorkerNumber { get; set; }

        /// <summary>
        /// 工号对应用户名称
        /// </summary>
        public static string WorkerName { get; set; }

        /// <summary>
        /// 是否登录成功
        /// </summary>
        public static bool IsLoggedIn { get; set; }

        /// <summary>
        /// 是否加锁
        /// </summary>
        public static bool IsLock { get; set; }

        /// <summary>
        /// 是否播报
        /// </summary>
        public static bool IsBroking { get; set; }
        /// <summary>
        /// 是否预警
        /// </summary>
        public static bool IsNormalParcelEnable { get; set; } = true;

        /// <summary>
        /// 最近请求的重量
        /// </summary>
        public static string LastRequestWeight { get; set; }

        /// <summary>
        /// 最近请求的状态
        /// </summary>
        public static bool IsRequestStatus { get; set; }

        /// <summary>
        /// 最近一次请求的时间
        /// </summary>
        public static DateTime LastRequestTime { get; set; }

        /// <summary>
        /// 分拣扫描计数
        /// </summary>
        public static long SortCount { get; set; }
        /// <summary>
        /// 图片计数
        /// </summary>
        public static long PicCount { get; set; }

        /// <summary>
        /// 图片缓存队列
        /// </summary>
        public static Queue<PacketInfo> ImageCacheQueue = new Queue<PacketInfo>();

        /// <summary>
        /// 需提交扫描的条码集合, 方便在提交前检查是否已提交
        /// </summary>
        public static List<String> SavedBarcodeList = new List<String>();

        /// <summary>
        /// 扫描信息队列, 用于收发箱展示. 考虑到存在容量问题, 不要把数据耦合到此处, 此处只保留最近X条信息
        /// </summary>
        public static List<PacketInfo> ScannedInfos = new List<PacketInfo>();
    }



}
