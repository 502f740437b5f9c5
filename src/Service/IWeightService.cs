using TorviTro.Scan.Common.Bean;
using System.Collections.Generic;

namespace TorviTro.Scan.Service
{
    /// <summary>
    /// Weight API, shared as one instance through ServicesTool.WeightService. Its methods say Scale
    /// where the camera services say Camera, so no call can target all three by one name.
    /// ScanPacket returns the reading inside a PacketInfo.
    /// </summary>
    public interface IWeightService
    {
        /// <summary>
        /// 显示"连接"称
        /// </summary>
        bool ConnectScale();

        /// <summary>
        /// 显示"断开"称
        /// </summary>
        bool DisconnectScale();

        /// <summary>
        /// 显示"重新连接"称
        /// </summary>
        bool ReconnectScale();

        /// <summary>
        /// 抓取称重信息, 通过包装对象返回
        /// </summary>
        PacketInfo ScanPacket();

        /// <summary>
        /// 设置称相机参数
        /// </summary>
        /// <param name="paramList">排列顺序params[0]号位对应初始化下标为0的参数, 对应点击保存时参数的显示顺序.例如:第一套参数, 低速模式: Low , 传参: SetScaleParams("Low") ; 第二套参, 高速模式: Hight 传参: SetScaleParams("Hight")   </param>
        void SetScaleParams(Dictionary<string, object> paramList);


        /// <summary>
        /// 列出称名称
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
        string Watch();
        
    }
}
