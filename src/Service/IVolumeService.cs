using TorviTro.Scan.Common.Bean;
using System.Collections.Generic;

namespace TorviTro.Scan.Service
{
    /// <summary>
    /// Volume API, shared as one instance through ServicesTool.VolumeService. Method names match
    /// IBarcodeService, but Watch returns a string instead of a PacketInfo, so the two cannot be
    /// watched the same way.
    /// </summary>
    public interface IVolumeService
    {
        /// <summary>
        /// 显示"连接"体积相机
        /// </summary>
        bool ConnectCamera();

        /// <summary>
        /// 显示"断开"体积相机
        /// </summary>
        bool DisconnectCamera();

        /// <summary>
        /// 显示"重新连接"体积相机
        /// </summary>
        bool ReconnectCamera();

        /// <summary>
        /// 抓取体积, 通过包装对象返回
        /// </summary>
        PacketInfo ScanPacket();

        /// <summary>
        /// 设置体积相机参数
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
        string Watch();
    }
}
