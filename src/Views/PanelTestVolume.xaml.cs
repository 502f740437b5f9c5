/*
 * Test page for the volume-measuring camera service: buttons list devices, open, close or restart
 * the camera, take one measurement, and save a parameter string to ScanConfigParam. Device calls
 * run on thread-pool threads, so every UI change goes through Execute.OnUiThread. Buttons are
 * disabled before a call is queued and re-enabled when it ends, so they stay greyed out while a
 * call runs. On load, the parameter box is filled from saved configuration.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTroCommon.Common.Common;

namespace TorviTro.Scan.Views
{
    public partial class PanelTestVolume : UserControl
    {
        public PanelTestVolume()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }
        
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            InitVolumeParams();
        }

        private void GetVolumeDeviceInfo()
        {
            // ListDevices may return null; that case logs "无" instead of joining the names with
            // commas.
            var ports = ServicesTool.VolumeService.ListDevices();
            if (ports != null)
            {
                PrintLog("信息", "设备列表: " + string.Join(',', ports) + "; ");
            }
            else
            {
                PrintLog("信息", "设备列表: 无; ");
            }

            // Logs the raw numeric status, the same value the measure button compares against 1.
            PrintLog("信息", "设备状态: " + ServicesTool.VolumeService.GetStatus().ToString() + "; ");
        }

        private void InitVolumeParams()
        {
            // Overwrites the box only when a saved value exists, so an empty setting keeps
            // whatever the view shows by default.
            if (!string.IsNullOrEmpty(ScanConfigParam.DeviceVolumeParams))
            {
                TbParamsConfig.Text = ScanConfigParam.DeviceVolumeParams;
            }
        }

        private void BtnVolumeRefresh_OnClick(object sender, RoutedEventArgs e)
        {
            GetVolumeDeviceInfo();
        }

        private void BtnVolumeOpenCamera_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在开启相机");
            SetButtonStatus(false);
            // Runs the blocking camera call off the UI thread; the worker logs the outcome and
            // re-enables the buttons on either result.
            ThreadPool.QueueUserWorkItem(state =>
            {
                var ret = ServicesTool.VolumeService.ConnectCamera();
                PrintLog("信息", ret ? "相机开启成功！" : "相机开启失败！");
                SetButtonStatus(true);
            });
        }

        private void BtnVolumeCloseCamera_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在关闭相机");
            SetButtonStatus(false);
            ThreadPool.QueueUserWorkItem(state =>
            {
                var ret = ServicesTool.VolumeService.DisconnectCamera();
                PrintLog("信息", ret ? "相机关闭成功！" : "相机关闭失败！");
                SetButtonStatus(true);
            });
        }

        private void BtnVolumeRestartCamera_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在重启相机");
            SetButtonStatus(false);
            ThreadPool.QueueUserWorkItem(state =>
            {
                var ret = ServicesTool.VolumeService.ReconnectCamera();
                PrintLog("信息", ret ? "相机重启成功！" : "相机重启失败！");
                SetButtonStatus(true);
            });
        }

        private void BtnVolumeScan_OnClick(object sender, RoutedEventArgs e)
        {
            // A status below 1 is taken as camera not open, so measuring is refused before any
            // button is disabled.
            if (ServicesTool.VolumeService.GetStatus()<1)
            {
                PrintLog("提示", "请先开启相机");
                return;
            }

            PrintLog("信息", "开始测量========");
            SetButtonStatus(false);
            ThreadPool.QueueUserWorkItem(state =>
            {
                var result = ServicesTool.VolumeService.ScanPacket();
                // A null result ends quietly: the buttons come back, nothing is logged, and the
                // boxes keep the previous measurement.
                if (result == null)
                {
                    SetButtonStatus(true);
                    return;
                }

                PrintLog("信息", "测量成功： 长: " + result.Length + " mm, 宽: " + result.Width + " mm, 高: " + result.Height + " mm");

                // The result fields are assigned straight to Text, so they are strings holding
                // millimetre values as the log line above shows.
                Execute.OnUiThread(() =>
                {
                    TbVolumeLength.Text = result.Length;
                    TbVolumeWidth.Text = result.Width;
                    TbVolumeHeight.Text = result.Height;
                }, false);

                // Only ImageData1 is shown, in VolumeImageContent2; a null image leaves the
                // previous picture in place.
                var volumeBitmap = result.ImageData1;
                if (volumeBitmap != null)
                    Execute.OnUiThread(() => VolumeImageContent2.Source = volumeBitmap, false);

                SetButtonStatus(true);
            });
        }

        private void BtnVolumeSetting_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在更新参数");
            // An empty box leaves the stored parameters unchanged and logs only the start message.
            if (!string.IsNullOrEmpty(TbParamsConfig.Text))
            {
                ScanConfigParam.DeviceVolumeParams = TbParamsConfig.Text;
                PrintLog("信息", "参数更新完成" + ScanConfigParam.DeviceVolumeParams);
            }
        }

        private void PrintLog(string key, string value)
        {
            // Called from worker threads too, so the append is marshalled to the UI thread; the
            // log text keeps growing and the view scrolls to the newest line.
            Execute.OnUiThread(() =>
            {
                RunVolumeLog.Text += "[" + key + "]: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + value + "\n";
                RtbVolumeLog.ScrollToEnd();
            }, true);
        }

        private void SetButtonStatus(bool flag)
        {
            // Sets all six buttons together, so only one device action can be started from this
            // page at a time.
            Execute.OnUiThread(() =>
            {
                BtnVolumeRefresh.IsEnabled = flag;
                BtnVolumeOpenCamera.IsEnabled = flag;
                BtnVolumeCloseCamera.IsEnabled = flag;
                BtnVolumeRestartCamera.IsEnabled = flag;
                BtnVolumeScan.IsEnabled = flag;
                BtnVolumeSetting.IsEnabled = flag;
            }, false);
        }
    }
}
