/*
 * Wraps a single barcode camera driver, picked once at construction from the configured device
 * type, and passes every service call straight through to it. The Dh and Hk types get their own
 * controls, and any other value falls back to the local control. The results and side effects all
 * come from the chosen control, so this class adds no state or checks of its own.
 */
using System.Collections.Generic;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Components.CameraBarcode;
using TorviTro.Scan.Components.CameraBarcode.Dh;
using TorviTro.Scan.Components.CameraBarcode.Hk;
using TorviTro.Scan.Components.CameraBarcode.Local;

namespace TorviTro.Scan.Service.Impl
{
    public class BarcodeServiceImpl : IBarcodeService
    {
        /// <summary>
        /// Readonly and set only in the constructor, so changing the configured device type later
        /// has no effect on an instance that already exists.
        /// </summary>
        private readonly IBarcodeCameraControl _control;

        public BarcodeServiceImpl()
        {
            switch (ScanConfigParam.BarcodeDeviceType)
            {
                case BarcodeDeviceTypeEnum.Dh:
                    _control = new DhBarcodeCameraControl();
                    break;
                case BarcodeDeviceTypeEnum.Hk:
                    _control = new HkBarcodeCameraControl();
                    break;
                // Catches every enum value other than Dh and Hk, so there is always a control to
                // forward to.
                default:
                    _control = new LocalBarcodeCameraControl();
                    break;
            }
        }

        public bool ConnectCamera()
        {
            return _control.Connect("");
        }

        public bool DisconnectCamera()
        {
            return _control.Disconnect();
        }

        public bool ReconnectCamera()
        {
            return _control.Reconnect("");
        }

        public PacketInfo ScanPacket()
        {
            return _control.Scan();
        }

        public void SetCameraParams(Dictionary<string, object> paramList)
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

        public PacketInfo Watch()
        {
            return _control.Watch();
        }
    }
}
