using TorviTro.Scan.Common.Bean;
using System.Collections.Generic;

namespace TorviTro.Scan.Components.CameraVolume
{
    /// <summary>
    /// Same shape as IBarcodeCameraControl, so a volume driver mirrors a barcode driver. Scan hands
    /// measurements back inside a PacketInfo.
    /// </summary>
    public interface IVolumeCameraControl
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
        /// Returns a string, unlike the barcode camera's Watch, which returns a PacketInfo.
        /// </summary>
        string Watch();

    }
}
