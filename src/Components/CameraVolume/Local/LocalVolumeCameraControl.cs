using TorviTro.Scan.Common.Bean;
using System;
using System.Collections.Generic;

namespace TorviTro.Scan.Components.CameraVolume.Local
{
    /// <summary>
    /// 本地体积相机（测试）
    /// </summary>
    public class LocalVolumeCameraControl : IVolumeCameraControl
    {
        /// <summary>
        /// 连接设备
        /// </summary>
        /// <param name="name">设备名称</param>
        /// <returns></returns>
        public bool Connect(string name)
        {
            return true;
        }

        /// <summary>
        /// 断开连接并连接设备
        /// </summary>
        /// <param name="name">设备名称</param>
        /// <returns></returns>
        public bool Reconnect(string name)
        {
            return true;
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="paramList">参数集</param>
        public void Set(Dictionary<string, object> paramList)
        {
           // 无效
        }

        /// <summary>
        /// 扫描
        /// </summary>
        /// <returns>扫描结果包</returns>
        public PacketInfo Scan()
        {
            // Test camera: every scan reports zero dimensions so the workflow can run without
            // hardware.
            PacketInfo packageInfo = new PacketInfo();
            packageInfo.Length = "0";
            packageInfo.Width = "0";
            packageInfo.Height = "0";
            packageInfo.Volume = "0";
            // Stamped with local time, the same kind of value the real camera reports.
            packageInfo.ReceiveTime = DateTime.Now;

            return packageInfo;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            return true;
        }

        /// <summary>
        /// 获取设备名称集
        /// </summary>
        /// <returns></returns>
        public string[] GetDeviceNames()
        {
            // Returns null rather than an empty array, so callers listing devices must handle
            // null.
            return null;
        }

        /// <summary>
        /// 状态
        /// </summary>
        /// <returns>1:空闲 0:正在使用</returns>
        public int GetStatus()
        {
            return 1;
        }

        /// <summary>
        /// 结果
        /// </summary>
        /// <returns>null：未完成 其他：结果</returns>
        public string Watch()
        {
            // Matches the Hk camera's "0" result for a scan with no measurement.
            return "0";
        }
    }
}
