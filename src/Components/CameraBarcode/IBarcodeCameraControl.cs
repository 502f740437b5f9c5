using TorviTro.Scan.Common.Bean;
using System.Collections.Generic;

namespace TorviTro.Scan.Components.CameraBarcode
{
    /// <summary>
    /// Driver-level barcode camera contract. The name passed to Connect and Reconnect may be an IP
    /// address, serial number or custom name, depending on the device.
    /// </summary>
    public interface IBarcodeCameraControl
    {

        /// <summary>
        /// 连接
        /// </summary> 
        /// <returns>看情况, 是IP地址或序列号或自定义名称</returns>
        bool Connect(string name);

        bool Reconnect(string name);

        /// <summary>
        /// 设置参数
        /// </summary> 
        /// <param name="paramList">排列顺序params[0]号位对应初始化下标为0的参数, 对应点击保存时参数的显示顺序.例如:第一套参数, 低速模式: Low , 传参: SetNetConfig("Low") ; 第二套参, 高速模式: Hight 传参: SetNetConfig("Hight")   </param>
        void Set(Dictionary<string, object> paramList);

        /// <summary>
        /// 扫描画面
        /// </summary>
        PacketInfo Scan();

        bool Disconnect();

        string[] GetDeviceNames();

        int GetStatus();


        /// <summary>
        /// Returns a full PacketInfo, where the volume and scale controls return a string.
        /// </summary>
        PacketInfo Watch();

    }
}
