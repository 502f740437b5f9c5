/*
 * Wraps a volume-measuring camera service in a small state machine kept in _status: 0 not
 * connected, 1 connected, 2 parameters set, 3 scanned. Connect moves 0 to 1, Set moves to 2, Scan
 * moves to 3, and Disconnect returns to 0. Each method checks the current status before calling
 * the service. Scan also stores its outcome in _watchValue, which Watch returns.
 */
using System.Collections.Generic;
using System.Globalization;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Components.CameraVolume.Hk.Bean;

namespace TorviTro.Scan.Components.CameraVolume.Hk
{
    /// <summary>
    /// 海康威视体积相机
    /// </summary>
    public class HkVolumeCameraControl : IVolumeCameraControl
    {
        /// <summary>
        /// 连接设备
        /// </summary>
        /// <param name="name">设备名称</param>
        /// <returns></returns>
        public bool Connect(string name)
        {
            // Connecting is only allowed from status 0, so a connected instance has to Disconnect
            // first.
            if(_status != 0)
            {
                return false;
            }
            bool result = HkVolumeCameraService.ConnectProgram(name, false);
            if (result)
            {
                _status = 1;
            }

            return result;
        }

        /// <summary>
        /// 断开连接并连接设备
        /// </summary>
        /// <param name="name">设备名称</param>
        /// <returns></returns>
        public bool Reconnect(string name)
        {
            // Disconnect returns false at status 0, so Reconnect on an unconnected instance
            // returns false and never calls Connect.
            bool result = Disconnect();
            if (result)
            {
                result=Connect(name);
            }

            return result;
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="paramList">参数集</param>
        public void Set(Dictionary<string, object> paramList)
        {
            // At status 3 this call is ignored, so parameters cannot change after a scan until the
            // camera is disconnected and connected again.
            if (_status == 0 || _status == 3)
            {
                return;
            }
            HkVolumeCameraParams hkParams = new HkVolumeCameraParams();
            foreach (KeyValuePair<string, object> item in paramList)
            {
                hkParams.UpdateValue(item.Key, item.Value);
            }
            HkVolumeCameraService.SetParams(hkParams);

            _status = 2;
        }

        /// <summary>
        /// 扫描
        /// </summary>
        /// <returns>扫描结果包</returns>
        public PacketInfo Scan()
        {
            // Both failure paths set the watch value to "0", which tells a caller a scan was tried
            // but gave no result.
            if (_status == 0)
            {
                _watchValue = "0";
                return null;
            }

            HkVolumeCameraPackageInfo hkPackageInfo = HkVolumeCameraService.TriggerScan(0, 1, false, false, false, 500);
            if (hkPackageInfo == null)
            {
                _watchValue = "0";
                return null;
            }

            // The volume is the product of the three dimensions, worked out before formatting: 2,
            // 3 and 4 give "24". CurrentCulture makes the decimal separator follow the machine's
            // locale.
            PacketInfo packageInfo = new PacketInfo()
            {
                Length = hkPackageInfo.Length.ToString(CultureInfo.CurrentCulture),
                Width = hkPackageInfo.Width.ToString(CultureInfo.CurrentCulture),
                Height = hkPackageInfo.Height.ToString(CultureInfo.CurrentCulture),
                Volume = (hkPackageInfo.Length * hkPackageInfo.Width * hkPackageInfo.Height).ToString(CultureInfo.CurrentCulture),
                ReceiveTime = hkPackageInfo.ReceiveTime
            };

            // Scan stays callable at status 3, but Set does not.
            _status = 3;
            _watchValue = packageInfo.Volume;

            return packageInfo;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            if (_status == 0)
            {
                return false;
            }
            // The status stays unchanged when the service reports failure.
            bool result = HkVolumeCameraService.DisconnectProgram();
            if (result)
            {
                _status = 0;
            }

            return result;
        }

        /// <summary>
        /// 获取设备名称集
        /// </summary>
        /// <returns></returns>
        public string[] GetDeviceNames()
        {
            return HkVolumeCameraService.GetDeviceList();
        }

        /// <summary>
        /// 状态
        /// </summary>
        /// <returns>0:未连接 1:已连接 2:已设置参数 3:已扫描</returns>
        private int _status = 0;
        public int GetStatus()
        {
            return _status;
        }

        /// <returns>null：未完成 其他：结果</returns>
        private string _watchValue;
        public string Watch()
        {
            return _watchValue;
        }
    }
}
