// Stand-in for the Dh barcode camera SDK (LogisticsBaseCSharp). No camera is attached: the wrapper
// initialises when its configuration file is there, starts and stops, and raises no code by
// itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using LogisticsBaseCSharp.LogisticsAPIStruct;

namespace LogisticsBaseCSharp.LogisticsAPIStruct
{
    public enum EImageType
    {
        IMGTYPE_GRAY8 = 0,
        IMGTYPE_RGB24 = 1,
        IMGTYPE_JPG = 2
    }

    public struct VslbImage
    {
        public int width;
        public int height;
        public int type;
        public int dataSize;
        public IntPtr ImageData;
        public uint img_idx;

        /// <summary>
        /// A copy whose pixels live in a buffer of its own.
        /// </summary>
        public VslbImage Clone()
        {
            var copy = this;
            if (dataSize > 0 && ImageData != IntPtr.Zero)
            {
                copy.ImageData = Marshal.AllocHGlobal(dataSize);
                LogisticsAPI.CopyMemory(copy.ImageData, ImageData, dataSize);
            }
            return copy;
        }
    }
}

namespace LogisticsBaseCSharp
{
    public static class LogisticsAPI
    {
        public static unsafe void CopyMemory(IntPtr dst, IntPtr src, int len)
        {
            Buffer.MemoryCopy(src.ToPointer(), dst.ToPointer(), len, len);
        }
    }

    public struct VolumeInfo
    {
        public double length;
        public double width;
        public double height;
        public double volume;
    }

    public struct BagTimeInfo
    {
        public long timeUp;
        public long timeDown;
        public long timeCodeParse;
        public long timeFrameSend;
        public long timeFrameGet;
        public long timeCollect;
        public long timWeight;
        public long timVol;
        public long timeCallback;
    }

    public struct WeightInfo
    {
        public bool flag;
        public byte[] origData;
        public int weight;
        public long weightTimeStamp;
    }

    public class SingleCodeInfo
    {
        public string Code { get; set; }
    }

    public class LogisticsCodeEventArgs : EventArgs
    {
        public string CameraID { get; set; }
        public int OutputResult { get; set; }
        public List<string> CodeList { get; set; }
        public List<System.Drawing.Point[]> AreaList { get; set; }
        public int Weight { get; set; }
        public VolumeInfo VolumeInfo { get; set; }
        public SingleCodeInfo[] CodesInfo { get; set; }
        public VslbImage OriginalImage { get; set; }
        public VslbImage WaybillImage { get; set; }
        public BagTimeInfo Bag_TimeInfo { get; set; }
        public WeightInfo WeightData { get; set; }
        public long CodeTimeStamp { get; set; }
    }

    public class CameraStatusArgs : EventArgs
    {
        public bool IsOnline { get; set; }
    }

    public class AllCameraCodeInfoArgs : EventArgs
    {
    }

    public class IpcCombineInfoArgs : EventArgs
    {
    }

    public class RealImageArgs : EventArgs
    {
    }

    public class LogisticsWrapper
    {
        public static LogisticsWrapper Instance { get; } = new LogisticsWrapper();

        // No camera is attached, so nothing raises these.
#pragma warning disable CS0067
        public event EventHandler<LogisticsCodeEventArgs> CodeHandle;
        public event EventHandler<CameraStatusArgs> CameraDisconnectEventHandler;
        public event EventHandler<AllCameraCodeInfoArgs> AllCameraCodeInfoEventHandler;
        public event EventHandler<IpcCombineInfoArgs> IpcCombineInfoEventHandler;
        public event EventHandler<RealImageArgs> RealImageEventHandler;
#pragma warning restore CS0067

        /// <summary>
        /// 0 when the configuration file is there, else -1.
        /// </summary>
        public int Initialization(string cfgPath) => File.Exists(cfgPath) ? 0 : -1;

        public int AttachCameraDisconnectCB() => 0;
        public int AttachAllCameraCodeinfoCB() => 0;
        public int AttachIpcCombineInfoCB() => 0;
        public int AttachRealImageCB() => 0;
        public int DetachCameraDisconnectCB() => 0;
        public int DetachAllCameraCodeinfoCB() => 0;
        public int DetachIpcCombineInfoCB() => 0;
        public int DetachRealImageCB() => 0;

        public int Start() => 0;

        public bool StopApp() => true;

        public int CameraSoftTrigger() => 0;
    }
}
