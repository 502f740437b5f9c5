/*
 * Chooses a camera control once, in the constructor, from ScanConfigParam.VolumeDeviceType:
 * HkVolumeCameraControl for Hk, the local control for Local or any other value. Each call is
 * forwarded unchanged, with an empty name for connecting. ScanUtil.GetVolume also checks the Local
 * type itself and skips ScanPacket in that case.
 */
using System.Collections.Generic;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Components.CameraVolume;
using TorviTro.Scan.Components.CameraVolume.Hk;
using TorviTro.Scan.Components.CameraVolume.Local;

namespace TorviTro.Scan.Service.Impl
{
    /// <summary>
    /// 相机体积服务
    /// </summary>
    public class VolumeServiceImpl : IVolumeService
    {
        private readonly IVolumeCameraControl _control;

        public VolumeServiceImpl()
        {
            switch (ScanConfigParam.VolumeDeviceType)
            {
                // The default label shares the Local case, so unrecognised types fall back to the
                // local camera control.
                default:
                case VolumeDeviceTypeEnum.Local:
                    _control = new LocalVolumeCameraControl();
                    break;
                case VolumeDeviceTypeEnum.Hk:
                    _control = new HkVolumeCameraControl();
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

        public string Watch()
        {
            return _control.Watch();
        }
    }
}
