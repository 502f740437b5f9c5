/*
 * Wraps a native volume-measurement library so managed code can start its helper process, open a
 * camera, push measurement settings, trigger measurements and read back package dimensions and
 * images. ConnectProgram has to run first: it restarts the native process, scans for a device,
 * opens one and can refresh calibration, and DisconnectProgram closes the device and kills the
 * process again. Between the two, SetParams sends each enabled setting through SetParam, and
 * TriggerScan asks the library to compute and copies dimensions, an encoded image, corner points
 * and package type into a HkVolumeCameraPackageInfo. GetImageRealTime reads a raw frame and
 * GetDeviceList reads MAC strings. The class keeps no fields besides path constants, so the open
 * device is tracked by the native library between calls.
 */
using TorviTro.Scan.Components.CameraVolume.Hk.Bean;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Point = System.Drawing.Point;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.Components.CameraVolume.Hk
{
    /// <summary>
    /// None of the native calls take a device handle, so all callers share one open device, and
    /// nothing here locks, so concurrent calls reach the library unsynchronized.
    /// </summary>
    public class HkVolumeCameraService
    {
        /// <summary>
        /// Relative folder holding the native DLL; ConnectProgram also trims it to Volume and
        /// passes that to StartProcessWithPath, so changing it moves both the DLL lookup and the
        /// process start path.
        /// </summary>
        private const string ServiceFilePath = @"Volume\";
        // 服务DLL文件路径
        private const string ServiceDllFileName = ServiceFilePath + "DimensionMessumentDll.dll";

        #region DLL接口方法

        /// <summary>
        /// Every declaration binds to the same DLL with cdecl and is resolved on first call, so a
        /// missing or unloadable file shows up as an exception from whichever wrapper calls first.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern bool KillProcess();

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern void StartProcess();

        /// <summary>
        /// Takes the directory as raw UTF-8 bytes; ConnectProgram passes the trimmed
        /// ServiceFilePath.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern void StartProcessWithPath(byte[] path);

        /// <summary>
        /// Returns a device count; ConnectProgram opens a device only when it is above zero.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int ScanDevice();

        /// <summary>
        /// Fills deviceList with fixed-width MAC strings laid end to end and returns how many it
        /// wrote; GetDeviceList sizes the buffer for 12 entries of 17 bytes.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int ScanDeviceList([Out, MarshalAs(UnmanagedType.LPArray)] byte[] deviceList);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int OpenDevice();

        /// <summary>
        /// ConnectProgram calls this with the UTF-8 bytes of a non-empty deviceId; a zero return
        /// counts as opened.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int OpenDeviceWithMac(byte[] deviceMac);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int CloseDevice();

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int ComputeOnce();

        /// <summary>
        /// TriggerScan pairs this with GetDmsResult, GetDmsResultApt or GetDmsResultAndPoints for
        /// scan types 0 to 2 and uses the AGI variant for types 3 and 4; only the paired result
        /// call's return is checked.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int ComputeOnceNoBlock();

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int ComputeOnceNoBlockAGI();

        /// <summary>
        /// Result calls fill caller-owned buffers: three floats for length, width and height and an
        /// encoded image whose byte count is the positive return value; TriggerScan treats zero or
        /// less as no result.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetDmsResult([Out, MarshalAs(UnmanagedType.LPArray)] float[] dimensionData, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] imageData);

        /// <summary>
        /// rgbData and depthData come back with a 4-byte length prefix followed by encoded image
        /// bytes, which is how TriggerScan reads them.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetDmsResultAndRawImage([Out, MarshalAs(UnmanagedType.LPArray)] float[] dimensionData, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] imageData, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] rgbData, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] depthData);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetDmsResultAndPoints([Out, MarshalAs(UnmanagedType.LPArray)] float[] dimensionData, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] imageData, [Out, MarshalAs(UnmanagedType.LPArray)] int[] points);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetDmsResultApt([Out, MarshalAs(UnmanagedType.LPArray)] float[] dimensionData, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] imageData, [Out, MarshalAs(UnmanagedType.LPArray)] int[] packageType);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetDmsResultAndAllInfo([Out, MarshalAs(UnmanagedType.LPArray)] float[] dimensionData, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] imageData, [Out, MarshalAs(UnmanagedType.LPArray)] int[] points, [Out, MarshalAs(UnmanagedType.LPArray)] int[] packageType, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] rgbData, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] depthData);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetErrorMes([Out, MarshalAs(UnmanagedType.LPArray)] byte[] errMes);

        /// <summary>
        /// Used after a measurement reports zero width or height; errMes gets a 256-byte buffer and
        /// errCode a single int.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetErrorMesAndCode([Out, MarshalAs(UnmanagedType.LPArray)] byte[] errMes, [Out, MarshalAs(UnmanagedType.LPArray)] int[] errCode);

        /// <summary>
        /// Fills a raw 1280x800 frame at three bytes per pixel, as GetImageRealTime sizes and
        /// copies it; zero means success there.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetImage([Out, MarshalAs(UnmanagedType.LPArray)] byte[] imageData);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetRgbExposure(int exposure);

        /// <summary>
        /// The four ints come from an int[] in SetParams in the order left-up X, left-up Y,
        /// right-down X, right-down Y.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int Calibration(int leftUpX, int leftUpY, int rightDownX, int rightDownY);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int CalibrationWorkingArea(int leftUpX, int leftUpY, int rightDownX, int rightDownY);

        /// <summary>
        /// Called by ConnectProgram when asked and by SetParams after both calibration areas have
        /// been sent.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int RefreshCalibParam();

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetBackgroundDiff(int diffValue);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetRgbMinHeight(int rgbMinHeight);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetFixLength(int fixLength);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetFixWidth(int fixWidth);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetFixHeight(int fixHeight);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetFilterRadius(int radius);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetFilterCntSize(int cntSize);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetMinHeight(int filterHeight);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetConfidenceHeight(int confidenceHeight);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetMaxHeight(int maxHeight);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetEnableSafeArea(int enable);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetEnableExceptionMode(int enable);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetMaxLength(int maxLength);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetMaxWidth(int maxWidth);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetEnableRemoveCorner(int enable);

        /// <summary>
        /// The ratio setters take float, so SetParams casts those Values to float rather than int.
        /// </summary>
        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetRemoveCornerRatio(float ratio);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetEnableDrawAera(int enable);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetEnableDrawLine(int enable);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetLineWidth(int lineWidth);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetMinPackageRatio(float ratio);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetBigPackageRatio(float ratio);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetMinArea(int minArea);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetEnableTransparentMode(int enable);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetWhitePointThresh(int thresh);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetSpeedMode(int speedMode);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetEnableDepthEnhance(int enable);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetDeviceType(int deviceType);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetStereoExposure(int exposure);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetGrayValueThresh(int grayValueThresh);

        [DllImport(ServiceDllFileName, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetApiCallThresh(int thresh);

        #endregion


        #region 方法封装

        /// <summary>
        /// 连接程序 - 杀死并启动进程，打开设备，刷新矫正参数
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="refreshCalibParamFlag"></param>
        /// <returns></returns>
        public static bool ConnectProgram(string deviceId, bool refreshCalibParamFlag = false)
        {
            // Every step sits in one try, so any native or marshalling exception is logged and
            // becomes a false return instead of propagating.
            try
            {
                // Killing first, with the result ignored, means each connect starts a new helper
                // process whether or not one was running.
                KillProcess();

                // Trimming backslashes and dots from "Volume\" leaves "Volume", so the path branch
                // runs; only a path made solely of those characters would fall back to
                // StartProcess.
                if (string.IsNullOrEmpty(ServiceFilePath.Trim('\\', '.')))
                {
                    StartProcess();
                }
                else
                {
                    StartProcessWithPath(System.Text.Encoding.UTF8.GetBytes(ServiceFilePath.Trim('\\', '.')));
                }

                // Gives the new process 200 ms before the device scan; there is no other readiness
                // check before ScanDevice.
                Thread.Sleep(200);

                int deviceNum = ScanDevice();
                Logger.LogInfo("StartDevice", "deviceNum:" + deviceNum);

                // A count of zero or less skips opening and falls through to return false, with
                // only the count logged above.
                if (deviceNum > 0)
                {
                    // A null or empty deviceId opens the default device; otherwise the id goes out
                    // as UTF-8 bytes, so a 17-character MAC string becomes 17 bytes.
                    int openRet = string.IsNullOrEmpty(deviceId) ? OpenDevice() : OpenDeviceWithMac(System.Text.Encoding.UTF8.GetBytes(deviceId));

                    if (openRet == 0)
                    {
                        // Waits 300 ms after a successful open, then does the optional calibration
                        // refresh and returns true.
                        Thread.Sleep(300);

                        Logger.LogInfo("StartDevice", "Open Device Successfully");

                        if (refreshCalibParamFlag)
                        {
                            // The refresh result is ignored; success depends only on the open
                            // call.
                            RefreshCalibParam();
                        }
                        return true;
                    }
                    else
                    {
                        Logger.LogError("StartDevice", "Open Device Failed..");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("StartDevice", $"Catch an exception: {ex.Message}, StackTrace:{ex.StackTrace}");
            }

            // Reached when no device is found, the open fails or an exception was caught.
            return false;
        }

        /// <summary>
        /// 触发扫码
        /// </summary>
        /// <param name="scanType"></param>
        /// <param name="triggerNum"></param>
        /// <param name="isSaveImage"></param>
        /// <param name="isSaveRgbImage"></param>
        /// <param name="isSaveDepthImage"></param>
        /// <param name="scanInterval"></param>
        /// <returns></returns>
        public static HkVolumeCameraPackageInfo TriggerScan(int scanType, int triggerNum, bool isSaveImage = false, bool isSaveRgbImage = false, bool isSaveDepthImage = false, int scanInterval = 500)
        {
            // Buffers are allocated once and reused across all triggerNum iterations, so each
            // iteration overwrites the previous one's data.
            try
            {
                // ReceiveTime is stamped once before the loop, and each successful iteration
                // updates this same object, so it ends up describing the last iteration whose
                // result call returned a positive value.
                var scanInfo = new HkVolumeCameraPackageInfo
                {
                    ScanType = 0,
                    ReceiveTime = DateTime.Now
                };

                float[] dimensionResult = new float[3];
                // Holds the encoded result image; only the first ret bytes are used, which the
                // MemoryStream below reads.
                byte[] imageResult = new byte[5120000];
                int[] packageType = new int[1];
                int[] packagePoints = new int[8];
                // Sized for 1280x800 frames: 3 bytes per pixel for RGB (3,072,000) and 2 for depth
                // (2,048,000).
                byte[] rgbData = new byte[1280 * 800 * 3];
                byte[] depthData = new byte[1280 * 800 * 2];

                // A triggerNum of zero or less skips the loop and returns scanInfo with only
                // ScanType and ReceiveTime set.
                for (int i = 0; i < triggerNum; i++)
                {
                    var beginTime = DateTime.Now;
                    Logger.LogInfo("TriggerScan", $"[Begin scan] Current trigger scan number: {i}, Time: {beginTime:HH:mm:ss.fff}");

                    int ret;
                    // Types 0 to 2 use the plain non-blocking compute and differ only in which
                    // extras come back; 3 and 4 use the AGI compute and also fill the RGB and
                    // depth buffers. scanType never changes in the loop, so an unknown type
                    // returns on the first iteration with no measurement.
                    switch (scanType)
                    {
                        case 0:
                            // The compute call's return is ignored; the following result call
                            // alone decides whether this iteration counts.
                            ComputeOnceNoBlock();
                            ret = GetDmsResult(dimensionResult, imageResult);
                            break;
                        case 1:
                            ComputeOnceNoBlock();
                            ret = GetDmsResultApt(dimensionResult, imageResult, packageType);
                            break;
                        case 2:
                            ComputeOnceNoBlock();
                            ret = GetDmsResultAndPoints(dimensionResult, imageResult, packagePoints);
                            break;
                        case 3:
                            ComputeOnceNoBlockAGI();
                            ret = GetDmsResultAndRawImage(dimensionResult, imageResult, rgbData, depthData);
                            break;
                        case 4:
                            ComputeOnceNoBlockAGI();
                            ret = GetDmsResultAndAllInfo(dimensionResult, imageResult, packagePoints, packageType, rgbData, depthData);
                            break;
                        default:
                            return scanInfo;
                    }

                    var endTime = DateTime.Now;
                    var span = endTime - beginTime;
                    // Logs 0-0-0 when ret is zero or less, because dimensionResult may still hold
                    // an earlier iteration's values.
                    Logger.LogInfo("TriggerScan",
                        $"[End scan] Current trigger scan number: {i}, Time: {endTime:HH:mm:ss.fff}, Span: {span.TotalMilliseconds:F0}ms, Result: {(ret > 0 ? dimensionResult[0] + "-" + dimensionResult[1] + "-" + dimensionResult[2] : "0-0-0")}");

                    // A positive ret is both the success signal and the encoded image's length in
                    // imageResult.
                    if (ret > 0)
                    {
                        scanInfo.Length = dimensionResult[0];
                        scanInfo.Width = dimensionResult[1];
                        scanInfo.Height = dimensionResult[2];
                        Logger.LogInfo("TriggerScan", $"length:{scanInfo.Length}, width:{scanInfo.Width}, height:{scanInfo.Height}");

                        // Zero height or width counts as a failed measurement: error text and code
                        // are fetched, yet the image and file name below are still recorded.
                        if (scanInfo.Height == 0 || scanInfo.Width == 0)
                        {
                            byte[] errorMes = new byte[256];
                            int[] errorCode = new int[1];

                            // errorCode[0] is stored even when errorRet is not positive, so
                            // ErrorCode can be the zero the array starts with.
                            var errorRet = GetErrorMesAndCode(errorMes, errorCode);
                            if (errorRet > 0)
                            {
                                // Decodes all 256 bytes, including any zero bytes after the
                                // message text.
                                var strErrorMes = System.Text.Encoding.UTF8.GetString(errorMes);
                                scanInfo.ErrorMsg = strErrorMes;
                            }
                            scanInfo.ErrorCode = errorCode[0];
                            Logger.LogError("TriggerScan", $"Error: [{scanInfo.ErrorCode}]{scanInfo.ErrorMsg}");
                        }

                        // Names the file by iteration and dimensions, e.g. iteration 0 measuring
                        // 300, 200, 150 gives 0_300_200_150.jpg.
                        var fileName = $"{i}_{dimensionResult[0]}_{dimensionResult[1]}_{dimensionResult[2]}.jpg";
                        // Only the first ret bytes of imageResult are decoded; the stream is left
                        // open because a GDI+ Image needs its source stream for as long as it
                        // lives.
                        var img = System.Drawing.Image.FromStream(new MemoryStream(imageResult, 0, ret));
                        scanInfo.FileName = fileName;
                        // Disposes the image from an earlier successful iteration before replacing
                        // it, so only the latest stays alive and the caller owns it.
                        scanInfo.ImageData?.Dispose();
                        scanInfo.ImageData = img;

                        // Saves through a fresh Bitmap copy; TmpDir is relative to the working
                        // directory and nothing here creates it, so a missing folder makes Save
                        // throw and the catch returns null for the whole scan.
                        if (isSaveImage)
                        {
                            using System.Drawing.Bitmap imageSource = new System.Drawing.Bitmap(img);
                            imageSource.Save(TmpDir + fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                            scanInfo.FilePath = TmpDir + fileName;
                        }

                        if (scanType == 1 || scanType == 4)
                        {
                            // packageType is read only for types 1 and 4, the result calls that
                            // fill it.
                            scanInfo.PackageType = packageType[0];
                        }

                        if (scanType == 2 || scanType == 4)
                        {
                            // Eight ints form four x,y pairs: index 2j is x and 2j+1 is y for
                            // corner j.
                            scanInfo.Points = packagePoints;
                            for (int j = 0; j < 4; j++)
                            {
                                Logger.LogInfo("TriggerScan", $"x:{packagePoints[j * 2]},y:{packagePoints[j * 2 + 1]}");
                            }
                        }

                        if (scanType == 3 || scanType == 4)
                        {
                            if (isSaveRgbImage)
                            {
                                // BitConverter reads the first 4 bytes as the encoded image length
                                // and decoding starts at offset 4, so a prefix of 50000 means
                                // bytes 4 through 50003.
                                using var imgRgb = System.Drawing.Image.FromStream(new MemoryStream(rgbData, 4, BitConverter.ToInt32(rgbData, 0)));
                                using System.Drawing.Bitmap imageSource = new System.Drawing.Bitmap(imgRgb);
                                // Raw images are named only by iteration index, so a later scan
                                // overwrites files with the same index.
                                var fileNameRgb = $"rgb_{i}.png";
                                imageSource.Save(TmpDir + fileNameRgb, System.Drawing.Imaging.ImageFormat.Png);
                            }

                            if (isSaveDepthImage)
                            {
                                using var imgDepth = System.Drawing.Image.FromStream(new MemoryStream(depthData, 4, BitConverter.ToInt32(depthData, 0)));
                                using System.Drawing.Bitmap imageSourceDepth = new System.Drawing.Bitmap(imgDepth);
                                var fileNameDepth = $"depth_{i}.png";
                                imageSourceDepth.Save(TmpDir + fileNameDepth, System.Drawing.Imaging.ImageFormat.Png);
                            }
                        }
                    }

                    // Sleeps after every iteration including the last, so a call takes at least
                    // triggerNum × scanInterval ms.
                    Thread.Sleep(scanInterval);
                }

                return scanInfo;
            }
            catch (Exception ex)
            {
                Logger.LogError("TriggerScan", $"Catch an Exception: {ex.Message}");
            }

            // null signals a caught exception, as opposed to a returned scanInfo with no
            // dimensions when nothing was measured.
            return null;
        }

        /// <summary>
        /// 实时获取图像
        /// </summary>
        /// <param name="isSave"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap GetImageRealTime(bool isSave)
        {
            try
            {
                // 3,072,000 bytes: 1280 × 800 pixels at 3 bytes each.
                byte[] imageData = new byte[1280 * 800 * 3];
                int imageRet = GetImage(imageData);
                // Unlike the result calls, success here is a zero return; any other value leads to
                // null.
                if (imageRet == 0)
                {
                    System.Drawing.Bitmap outputImg = new System.Drawing.Bitmap(1280, 800,
                        System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, outputImg.Width,
                        outputImg.Height);
                    // Format24bppRgb rows are 1280 × 3 = 3840 bytes, already a multiple of 4, so
                    // the stride has no padding and one flat Marshal.Copy of the buffer lines up
                    // with the rows.
                    System.Drawing.Imaging.BitmapData bitmapData = outputImg.LockBits(rect,
                        System.Drawing.Imaging.ImageLockMode.ReadWrite, outputImg.PixelFormat);
                    IntPtr point = bitmapData.Scan0;
                    Marshal.Copy(imageData, 0, point, imageData.Length);
                    outputImg.UnlockBits(bitmapData);

                    if (isSave)
                    {
                        // Saved in the current working directory rather than TmpDir and named by
                        // UTC time to the second, so two saves in the same second share one name.
                        var fileName = $"{DateTime.UtcNow:yyyyMMddHHmmss}.jpg";
                        outputImg.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }

                    // The caller owns the returned Bitmap and has to dispose it.
                    return outputImg;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("GetImageRealTime", $"Catch an Exception: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Relative folder for TriggerScan's saved images; FilePath is built from it, so FilePath
        /// is relative as well.
        /// </summary>
        private const string TmpDir = @"Tmp\Volume\";

        /// <summary>
        /// 断开程序 - 关闭设备，杀死进程
        /// </summary>
        /// <returns></returns>
        public static bool DisconnectProgram()
        {
            try
            {
                // Both return values are ignored; true means only that neither call threw.
                CloseDevice();
                KillProcess();
                // The one-second pause is part of the call, so DisconnectProgram blocks at least
                // that long before returning true.
                Thread.Sleep(1000);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError("DisconnectProgram", $"Catch an exception: {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// 设置单个参数
        /// </summary>
        /// <param name="param"></param>
        /// <param name="operation"></param>
        private static void SetParam(HkVolumeCameraParam param, Action operation)
        {
            // Disabled params are skipped silently, with no log entry.
            if (!param.Enable) return;
            // Catches anything the operation throws, including a failed cast of Value inside the
            // lambda, so one bad param does not stop the rest; the native return code is not
            // checked, so the info log means only that the call did not throw.
            try
            {
                operation.Invoke();
                Logger.LogInfo("SetParam", $"Set {param.Name} = {param.Value}; Desc: {param.Desc}");
            }
            catch (Exception)
            {
                Logger.LogError("SetParam error", $"Set {param.Name} = {param.Value}; Desc: {param.Desc}");
            }
        }

        /// <summary>
        /// 设置多个参数
        /// </summary>
        /// <param name="paramList"></param>
        public static void SetParams(HkVolumeCameraParams paramList)
        {
            // 基础参数

            // 设置RGB曝光
            SetParam(paramList.RgbExposure, () => { SetRgbExposure((int)paramList.RgbExposure.Value); });

            // 设置矫正参数
            var value1 = (int[])paramList.Calibration.Value;
            // The cast runs before SetParam checks Enable; UpdateValue keeps the Value an int[].
            SetParam(paramList.Calibration, () => { Calibration(value1[0], value1[1], value1[2], value1[3]); });

            // 设置工作区域矫正参数
            var value2 = (int[])paramList.CalibrationWorkingArea.Value;
            // Same as the calibration entry above: the cast happens before the Enable check.
            SetParam(paramList.CalibrationWorkingArea, () => { CalibrationWorkingArea(value2[0], value2[1], value2[2], value2[3]); });

            // 实时刷新矫正参数
            SetParam(paramList.RefreshCalibrationParam, () => { RefreshCalibParam(); });

            // 设置背景差分过滤
            SetParam(paramList.BackgroundDiff, () => { SetBackgroundDiff((int)paramList.BackgroundDiff.Value); });

            // 设置RGB最小高度
            SetParam(paramList.RgbMinHeight, () => { SetRgbMinHeight((int)paramList.RgbMinHeight.Value); });

            // 设置有效长度阈值
            SetParam(paramList.FixLength, () => { SetFixLength((int)paramList.FixLength.Value); });

            // 设置有效宽度度阈值
            SetParam(paramList.FixWidth, () => { SetFixWidth((int)paramList.FixWidth.Value); });

            // 设置有效增度阈值
            SetParam(paramList.FixHeight, () => { SetFixHeight((int)paramList.FixHeight.Value); });

            // 设置滤波半径
            SetParam(paramList.FilterRadius, () => { SetFilterRadius((int)paramList.FilterRadius.Value); });

            // 设置最小有效轮廓面积
            SetParam(paramList.FilterCntSize, () => { SetFilterCntSize((int)paramList.FilterCntSize.Value); });

            // 设置最小阈值
            SetParam(paramList.MinHeight, () => { SetMinHeight((int)paramList.MinHeight.Value); });

            // 设置置信高度
            SetParam(paramList.ConfidenceHeight, () => { SetConfidenceHeight((int)paramList.ConfidenceHeight.Value); });

            // 设置最大阈值
            SetParam(paramList.MaxHeight, () => { SetMaxHeight((int)paramList.MaxHeight.Value); });

            // 设置安全区开关
            SetParam(paramList.EnableSafeArea, () => { SetEnableSafeArea((int)paramList.EnableSafeArea.Value); });

            // 设置安全区异常模式开关
            SetParam(paramList.EnableExceptionMode, () => { SetEnableExceptionMode((int)paramList.EnableExceptionMode.Value); });

            // 设置安全区最大值
            SetParam(paramList.MaxLength, () => { SetMaxLength((int)paramList.MaxLength.Value); });

            // 设置安全区内最大宽
            SetParam(paramList.MaxWidth, () => { SetMaxWidth((int)paramList.MaxWidth.Value); });

            // 去角
            SetParam(paramList.EnableRemoveCorner, () => { SetEnableRemoveCorner((int)paramList.EnableRemoveCorner.Value); });

            // 去角系数
            SetParam(paramList.RemoveCornerRatio, () => { SetRemoveCornerRatio((float)paramList.RemoveCornerRatio.Value); });

            // 显示识别区域开关
            SetParam(paramList.EnableDrawArea, () => { SetEnableDrawAera((int)paramList.EnableDrawArea.Value); });

            // 显示识别区域边界开关
            SetParam(paramList.EnableDrawLine, () => { SetEnableDrawLine((int)paramList.EnableDrawLine.Value); });

            // 设置识别区域边界宽度
            SetParam(paramList.LineWidth, () => { SetLineWidth((int)paramList.LineWidth.Value); });

            // 设置最小包裹大小系数
            SetParam(paramList.MinPackageRatio, () => { SetMinPackageRatio((float)paramList.MinPackageRatio.Value); });

            // 设置大包裹系数
            SetParam(paramList.BigPackageRatio, () => { SetBigPackageRatio((float)paramList.BigPackageRatio.Value); });

            // 设置最小轮廓面积
            SetParam(paramList.MinArea, () => { SetMinArea((int)paramList.MinArea.Value); });

            // 设置白色包裹增强开关
            SetParam(paramList.EnableTransparentMode, () => { SetEnableTransparentMode((int)paramList.EnableTransparentMode.Value); });

            // 设置白色对象检测阈值
            SetParam(paramList.WhitePointThresh, () => { SetWhitePointThresh((int)paramList.WhitePointThresh.Value); });

            // 设置激光工作模式
            SetParam(paramList.SpeedMode, () => { SetSpeedMode((int)paramList.SpeedMode.Value); });

            // 使用投影深度测量算法
            SetParam(paramList.EnableDepthEnhance, () => { SetEnableDepthEnhance((int)paramList.EnableDepthEnhance.Value); });

            // 设置设备类型
            SetParam(paramList.DeviceType, () => { SetDeviceType((int)paramList.DeviceType.Value); });

            // 设置双目模组曝光值
            SetParam(paramList.StereoExposure, () => { SetStereoExposure((int)paramList.StereoExposure.Value); });

            // 设置灰度值阈值
            SetParam(paramList.GrayValueThresh, () => { SetGrayValueThresh((int)paramList.GrayValueThresh.Value); });

            // 扫描装置高度阈值接口
            SetParam(paramList.ApiCallThresh, () => { SetApiCallThresh((int)paramList.ApiCallThresh.Value); });
        }

        /// <summary>
        /// 扫描设备并获取设备列表
        /// </summary>
        /// <returns></returns>
        public static string[] GetDeviceList()
        {
            // maxDeviceNum最大枚举个数；deviceMacAddrLen设备Mac地址长度
            const int deviceMacAddrLen = 17;
            const int maxDeviceNum = 12;
            // 204 bytes: room for 12 MACs of 17 bytes end to end with no separator.
            byte[] deviceList = new byte[maxDeviceNum * deviceMacAddrLen];
            int interRet = ScanDeviceList(deviceList);

            // A count of zero or less returns null, and there is no try here, so a native load
            // failure reaches the caller.
            if (interRet > 0)
            {
                // The array always has 12 slots; only the first interRet are filled and the rest
                // stay null, e.g. 2 devices give two strings and ten nulls.
                string[] strArr = new string[maxDeviceNum];
                // Slice i starts at i × 17, so the second MAC is bytes 17 through 33.
                for (int i = 0; i < interRet; i++)
                {
                    //通过deviceMacAddrLen个字节来分割每个Mac地址
                    strArr[i] = System.Text.Encoding.UTF8.GetString(deviceList, i * deviceMacAddrLen, deviceMacAddrLen);
                }

                return strArr;
            }

            return null;
        }

        #endregion
    }
}
