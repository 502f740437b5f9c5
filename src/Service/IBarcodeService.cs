using TorviTro.Scan.Common.Bean;
using System.Collections.Generic;

namespace TorviTro.Scan.Service
{
    /// <summary>
    /// Service-level barcode API, shared as one instance through ServicesTool.BarcodeService. Its
    /// connect methods take no device name. Watch returns a PacketInfo here, while the volume and
    /// weight services return a string.
    /// </summary>
    public interface IBarcodeService
    {
        /// <summary>
        /// 显示"连接"条码相机
        /// </summary>
        bool ConnectCamera();

        /// <summary>
        /// 显示"断开"条码相机
        /// </summary>
        bool DisconnectCamera();

        /// <summary>
        /// 显示"重新连接"条码相机
        /// </summary>
        bool ReconnectCamera();

        /// <summary>
        /// 抓取条码, 通过包装对象返回
        /// </summary>
        PacketInfo ScanPacket();

        /// <summary>
        /// 设置条码相机参数
        /// </summary>
        /// <param name="paramList">排列顺序params[0]号位对应初始化下标为0的参数, 对应点击保存时参数的显示顺序.例如:第一套参数, 低速模式: Low , 传参: SetCameraParams("Low") ; 第二套参, 高速模式: Hight 传参: SetCameraParams("Hight")   </param>
        void SetCameraParams(Dictionary<string, object> paramList);


        /// <summary>
        /// 列出相机名称
        /// </summary>
        /// <returns></returns>
        string[] ListDevices();

        /// <summary>
        /// 显示状态
        /// </summary>
        int GetStatus();

        /// <summary>
        /// 显示数据
        /// </summary>
        PacketInfo Watch();
    }
}
