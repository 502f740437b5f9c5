/*
 * Chooses a scale control once, in the constructor, from ScanConfigParam.WeightDeviceType:
 * DfWeightScaleControl for Df, LocalWeightScaleControl for Local or any other value. Every call is
 * forwarded unchanged, with an empty name for Connect and Reconnect. ScanUtil.GetWeight reaches
 * the scale through ScanPacket.
 */
using System.Collections.Generic;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Components.ScaleWeight;
using TorviTro.Scan.Components.ScaleWeight.Df;
using TorviTro.Scan.Components.ScaleWeight.Local;

namespace TorviTro.Scan.Service.Impl
{
    /// <summary>
    /// 重量服务
    /// </summary>
    public class WeightServiceImpl : IWeightService
    {
        private readonly IWeightScaleControl _control;

        /// <summary>
        /// Selected once from WeightDeviceType; changing that setting later does not affect an
        /// existing instance.
        /// </summary>
        public WeightServiceImpl()
        {
            switch (ScanConfigParam.WeightDeviceType)
            {
                default:
                case WeightDeviceTypeEnum.Local:
                    _control = new LocalWeightScaleControl();
                    break;
                case WeightDeviceTypeEnum.Df:
                    _control = new DfWeightScaleControl();
                    break;
            }
        }

        public bool ConnectScale()
        {
            return _control.Connect("");
        }

        public bool DisconnectScale()
        {
            return _control.Disconnect();
        }

        public bool ReconnectScale()
        {
            return _control.Reconnect("");
        }

        public PacketInfo ScanPacket()
        {
            return _control.Scan();
        }

        public void SetScaleParams(Dictionary<string, object> paramList)
        {
            _control.Set(paramList);
        }

        public string[] ListDevices()
        {
            return _control.GetDeviceNames();
        }

        public int GetStatus()
        {
            return _control.GetStatus();
        }

        public string Watch()
        {
            return _control.Watch();
        }
    }
}
