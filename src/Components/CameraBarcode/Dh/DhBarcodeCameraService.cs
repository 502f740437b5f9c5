/*
 * Wraps the vendor LogisticsWrapper. ConnectCamera initializes it from ConfigFile, attaches native
 * callbacks, starts it, and then subscribes to its events; DisconnectCamera reverses those steps
 * and stops it. Each scan result is copied into a DhBarcodeCameraPackageInfo and re-raised through
 * OnScanCallBackEvent. Online and offline changes are shown, logged and forwarded through
 * OnCameraDisconnectEvent. ConnectCamera must run before DisconnectCamera or CameraSoftTrigger,
 * because both use the wrapper field it sets.
 */
using System;
using System.Diagnostics;
using System.Threading;
using LogisticsBaseCSharp;
using TorviTro.Scan.Components.CameraBarcode.Dh.Bean;
using TorviTroCommon.Common;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.Components.CameraBarcode.Dh
{
    /// <summary>
    /// 大华相机的service工具类.
    /// </summary>
    public class DhBarcodeCameraService
    {
        /// <summary>
        /// 配置文件所在的位置
        /// </summary>
        public string ConfigFile = ".\\Cfg\\LogisticsBase.cfg";

        /// <summary>
        /// 扫码后的回调事件 
        /// </summary>
        public event EventHandler<DhBarcodeCameraPackageInfo> OnScanCallBackEvent;

        /// <summary>
        /// 相机连接状态变化事件
        /// </summary>
        public event EventHandler<CameraStatusArgs> OnCameraDisconnectEvent;

        /// <summary>
        /// 相机抽象.
        /// </summary>
        private LogisticsWrapper _camera;

        /// <summary>
        /// 连接相机.
        /// </summary>
        /// <returns></returns>
        public bool ConnectCamera()
        {
            try
            {
                _camera = LogisticsWrapper.Instance;
                //初始化
                var status = _camera.Initialization(ConfigFile);
                string errorMessage = null;
                // Initialization reads ConfigFile, so that field must be set before this call. A
                // nonzero status means failure and is turned into text by DhErrorInfo.
                if (status != 0)
                {
                    errorMessage = DhErrorInfo.GetErrorMessage(status);
                    HandleErrorMessage("InitCamera", errorMessage);
                    return false;
                }

                //注册回调
                _camera.AttachCameraDisconnectCB();
                _camera.AttachAllCameraCodeinfoCB();
                _camera.AttachIpcCombineInfoCB();
                _camera.AttachRealImageCB();

                status = _camera.Start();
                // The message is looked up before the status check but is used only on the failure
                // path.
                errorMessage = DhErrorInfo.GetErrorMessage(status);
                if (status == 0)
                {
                    //想扫码回调方法中注册事件
                    _camera.CodeHandle += CameraOnCodeHandle;
                    _camera.CameraDisconnectEventHandler += CameraDisconnectEventHandler;
                    _camera.AllCameraCodeInfoEventHandler += AllCameraCodeInfoCBEventHandler;
                    _camera.IpcCombineInfoEventHandler += IpcCombineInfoCBEventHandler;
                    _camera.RealImageEventHandler += RealImageCBEventHandler;
                    Logger.LogInfo("InitCamera", "Connect to camera successfully");
                    return true;
                }
                _camera.DetachCameraDisconnectCB();
                _camera.DetachAllCameraCodeinfoCB();
                _camera.DetachIpcCombineInfoCB();
                _camera.DetachRealImageCB();
                _camera.CameraDisconnectEventHandler -= CameraDisconnectEventHandler;
                // StopApp runs on a pool thread, so this method returns false without waiting for
                // the stop. A failed stop is only logged.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    if (!_camera.StopApp())
                    {
                        Logger.LogInfo("InitCamera", "Execute camera stop failed");
                    }
                });
                HandleErrorMessage("InitCamera", errorMessage);
                return false;
            }
            catch (Exception e)
            {
                // Unexpected exceptions are logged without a message box, and the method reports
                // false.
                Logger.LogError("InitCamera", "Catch an exception: " + e.Message);
            }

            return false;
        }
        
        public bool RestartCameraProgram(string cameraPath)
        {
            try
            {
                // Every process named "LabDHMV" is killed before cameraPath is started. If one
                // Kill throws, the loop stops and the program is not started.
                foreach (var item in Process.GetProcesses())
                {
                    if (item.ProcessName == "LabDHMV")
                        item.Kill();
                }
                // If no such process was running, the program is simply started. Start errors are
                // logged and return false.
                Process.Start(cameraPath);
                Logger.LogInfo("RestartCameraProgram", "Restart camera program successfully. File path: " + cameraPath);
                return true;
            }
            catch(Exception e)
            {
                Logger.LogError("RestartCameraProgram", "Catch an exception:"  +e.Message);
            }

            return false;
        }

        /// <summary>
        /// 断开相机.
        /// </summary>
        /// <returns></returns>
        public bool DisconnectCamera()
        {
            // Handlers are detached before stopping, so they stay removed even when StopApp fails.
            _camera.DetachCameraDisconnectCB();
            _camera.DetachAllCameraCodeinfoCB();
            _camera.DetachIpcCombineInfoCB();
            _camera.DetachRealImageCB();
            _camera.CodeHandle -= CameraOnCodeHandle;
            _camera.CameraDisconnectEventHandler -= CameraDisconnectEventHandler;
            _camera.AllCameraCodeInfoEventHandler -= AllCameraCodeInfoCBEventHandler;
            _camera.IpcCombineInfoEventHandler -= IpcCombineInfoCBEventHandler;
            _camera.RealImageEventHandler -= RealImageCBEventHandler;

            // A false from StopApp is logged and reported as false.
            if (!_camera.StopApp())
            {
                Logger.LogError("DisconnectCamera", "执行Stop失败. 请参考日志文件 /Log/Default/log");
                return false;
            }
            Logger.LogInfo("DisconnectCamera", "Disconnect from camera successfully");
            return true;
        }

        /// <summary>
        /// 相机的软触发.
        /// </summary>
        /// <returns></returns>
        public bool CameraSoftTrigger()
        {
            // The SDK returns 0 for success.
            return _camera.CameraSoftTrigger() == 0;
        }

        #region 事件的处理

        /// <summary>
        /// 相机扫码结束后的回调事件.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CameraOnCodeHandle(object sender, LogisticsCodeEventArgs e)
        {
            // With no subscribers, no package is built at all.
            if (OnScanCallBackEvent == null)
                return;

            // Any exception while building or raising the package is caught and logged here, and
            // that scan is dropped.
            try
            {
                // ReceiveTime comes from the local clock when this callback runs, separate from
                // CodeTimeStamp. The vendor timing and weight structs are copied field by field
                // into the local TimeInfo and WeightData structs.
                var pack = new DhBarcodeCameraPackageInfo()
                {
                    CameraId = e.CameraID,
                    OutputResult = e.OutputResult,
                    CodeList = e.CodeList,
                    AreaList = e.AreaList,
                    Weight = e.Weight,
                    Length = e.VolumeInfo.length,
                    Width = e.VolumeInfo.width,
                    Height = e.VolumeInfo.height,
                    Volume = e.VolumeInfo.volume,
                    CodesInfo = e.CodesInfo,
                    OriginalImage = (DhRawImage) e.OriginalImage,
                    WaybillImage = (DhRawImage) e.WaybillImage,
                    ReceiveTime = DateTime.Now,
                    BagTimeInfo = new TimeInfo()
                    {
                        TimeCallback = e.Bag_TimeInfo.timeCallback,
                        TimeCodeParse = e.Bag_TimeInfo.timeCodeParse,
                        TimeCollect = e.Bag_TimeInfo.timeCollect,
                        TimeDown = e.Bag_TimeInfo.timeDown,
                        TimeFrameGet = e.Bag_TimeInfo.timeFrameGet,
                        TimeFrameSend = e.Bag_TimeInfo.timeFrameSend,
                        TimeUp = e.Bag_TimeInfo.timeUp,
                        TimVol = e.Bag_TimeInfo.timVol,
                        TimWeight = e.Bag_TimeInfo.timWeight
                    },
                    WeightInfo = new WeightData()
                    {
                        Flag = e.WeightData.flag,
                        OrigData = e.WeightData.origData,
                        Weight = e.WeightData.weight,
                        WeightTimeStamp = e.WeightData.weightTimeStamp
                    },
                    CodeTimeStamp = e.CodeTimeStamp
                };

                // Raises OnScanCallBackEvent with this service as the sender.
                EventHandlerTrigger.TriggerEvent(OnScanCallBackEvent, this, pack);
            }
            catch (Exception ex)
            {
                Logger.LogError("CameraOnCodeHandle", "Catch an exception: " + ex.Message);
            }
        }

        /// <summary>
        /// 相机的状态变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CameraDisconnectEventHandler(object sender, CameraStatusArgs e)
        {
            // A message box is shown for both the online and the offline change, logged under the
            // "InitCamera" key.
            this.HandleErrorMessage("InitCamera", "相机" + (e.IsOnline?"在线":"离线"));
            EventHandlerTrigger.TriggerEvent(OnCameraDisconnectEvent, this, e);
        }

        /// <summary>
        /// These three handlers are subscribed in ConnectCamera but ignore their arguments.
        /// </summary>
        private void AllCameraCodeInfoCBEventHandler(object o, AllCameraCodeInfoArgs infoArgs)
        {
            
        }

        private void IpcCombineInfoCBEventHandler(object o, IpcCombineInfoArgs infoArgs)
        {
            
        }

        private void RealImageCBEventHandler(object o, RealImageArgs infoArgs)
        {
            
        }

        void HandleErrorMessage(string key, string value)
        {
            // The message box is shown before the text is logged.
            HandyControl.Controls.MessageBox.Show(value);
            Logger.LogError(key, value);
        }

        #endregion
    }
}
