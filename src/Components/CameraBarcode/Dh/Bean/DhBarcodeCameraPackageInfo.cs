using System;
using System.Collections.Generic;
using System.Drawing;
using LogisticsBaseCSharp;
using Point = System.Drawing.Point;

namespace TorviTro.Scan.Components.CameraBarcode.Dh.Bean
{
    /// <summary>
    /// 大华相机应该得到的包裹信息
    /// </summary>
    public class DhBarcodeCameraPackageInfo : EventArgs
    {
        /// <summary>
        /// 相机编号
        /// </summary>
        public string CameraId;

        /// <summary>
        /// 该条码最终是否有货道分拣输出
        /// </summary>
        public int OutputResult;

        /// <summary>
        /// 条码列表 
        /// </summary>
        public List<string> CodeList;

        /// <summary>
        /// 条码所在区域
        /// </summary>
        public List<Point[]> AreaList;

        /// <summary>
        /// 重量
        /// </summary>
        public int Weight;

        /// <summary>
        /// 长
        /// </summary>
        public double Length;

        /// <summary>
        /// 宽
        /// </summary>
        public double Width;

        /// <summary>
        /// 高
        /// </summary>
        public double Height;

        /// <summary>
        /// 体积 单位cm3
        /// </summary>
        public double Volume;

        /// <summary>
        /// 每个条码的调试信息
        /// </summary>
        public SingleCodeInfo[] CodesInfo { get; set; }

        /// <summary>
        /// 原始图像
        /// </summary>
        public DhRawImage OriginalImage;

        /// <summary>
        /// 运单截图
        /// </summary>
        public DhRawImage WaybillImage;

        /// <summary>
        /// 条码上传至下位机并接收结果的时间
        /// </summary>
        public TimeInfo BagTimeInfo { get; set; }
        /// <summary>
        /// 重量信息
        /// </summary>
        public WeightData WeightInfo { get; set; }

        /// <summary>
        /// 额外信息
        /// </summary>
        public Dictionary<string, object> ExtraDict { get; set; }

        /// <summary>
        /// 接受到该条码的时间
        /// </summary>
        public DateTime ReceiveTime;

        /// <summary>
        /// 条码时间戳
        /// </summary>
        public long CodeTimeStamp;
    }

    /// <summary>
    /// 时间跟踪
    /// </summary>
    public struct TimeInfo
    {
        /// <summary>
        /// 上边检时间(上传至下位机的时间)
        /// </summary>
        public  long TimeUp { get; set; }
        /// <summary>
        /// 下边检时间(下位机接受到的时间)
        /// </summary>
        public  long TimeDown { get; set; }
        /// <summary>
        /// 条码解析时间
        /// </summary>
        public  long TimeCodeParse { get; set; }
        /// <summary>
        /// 包重称量中下发帧时间
        /// </summary>
        public  long TimeFrameSend { get; set; }
        /// <summary>
        /// 包重称量中收帧时间
        /// </summary>
        public  long TimeFrameGet { get; set; }
        /// <summary>
        /// 包重称量中采集重量时间
        /// </summary>
        public  long TimeCollect { get; set; }
        /// <summary>
        /// 重量获取时间
        /// </summary>
        public  long TimWeight { get; set; }
        /// <summary>
        /// 体积获取时间
        /// </summary>
        public  long TimVol { get; set; }
        /// <summary>
        /// 回调总时间
        /// </summary>
        public  long TimeCallback { get; set; }
    }

    /// <summary>
    /// 算法相关跟踪的重量
    /// </summary>
    public struct WeightData
    {
        /// <summary>
        /// 当前包裹重量
        /// </summary>
        public int Weight { get; set; }
        /// <summary>
        /// 原始重量数据
        /// </summary>
        public byte[] OrigData { get; set; }
        /// <summary>
        /// 重量采集时间戳
        /// </summary>
        public long WeightTimeStamp { get; set; }
        /// <summary>
        /// 是否成功从重量设备中获取到重量：/true/false
        /// </summary>
        public bool Flag { get; set; }
    }
}
