using TorviTro.Scan.Common.Bean;
using System.Collections.Generic;

namespace TorviTro.Scan.Components.ScaleWeight
{
    /// <summary>
    /// Scale driver contract, with the same shape as the camera controls. Scan hands the reading
    /// back in a PacketInfo, whose Weight is a string.
    /// </summary>
    public interface IWeightScaleControl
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
        /// Returns a string, like the volume camera's Watch.
        /// </summary>
        string Watch();
    }
}
