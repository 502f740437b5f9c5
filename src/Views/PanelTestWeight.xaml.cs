/*
 * Test page for the weighing scale service: buttons open, close or restart the scale, read one
 * weight, and save a parameter string to ScanConfigParam. Scale calls run on thread-pool threads,
 * and every UI change goes through Execute.OnUiThread. Buttons are disabled before a call is
 * queued and re-enabled when it ends. On load, the parameter box is filled from saved
 * configuration.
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
    public partial class PanelTestWeight : UserControl
    {
        public PanelTestWeight()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }
        
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            InitWeightParams();
        }

        /// <summary>
        /// 初始化秤参数
        /// </summary>
        private void InitWeightParams()
        {
            // Overwrites the box only when a saved value exists, so an empty setting keeps
            // whatever the view shows by default.
            if (!string.IsNullOrEmpty(ScanConfigParam.DeviceWeightParams))
            {
                TbParamsConfig.Text = ScanConfigParam.DeviceWeightParams;
            }
        }

        private void BtnWeightRefresh_OnClick(object sender, RoutedEventArgs e)
        {
        }

        private void BtnWeightOpenScale_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在开启称");
            SetButtonStatus(false);
            // Runs the blocking scale call off the UI thread; the worker logs the outcome and
            // re-enables the buttons on either result.
            ThreadPool.QueueUserWorkItem(state =>
            {
                var ret = ServicesTool.WeightService.ConnectScale();
                PrintLog("信息", ret ? "称开启成功！" : "称开启失败！");
                SetButtonStatus(true);
            });
        }

        private void BtnWeightCloseScale_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在关闭称");
            SetButtonStatus(false);
            ThreadPool.QueueUserWorkItem(state =>
            {
                var ret = ServicesTool.WeightService.DisconnectScale();
                PrintLog("信息", ret ? "称关闭成功！" : "称关闭失败！");
                SetButtonStatus(true);
            });
        }

        private void BtnWeightRestartScale_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在重启称");
            SetButtonStatus(false);
            ThreadPool.QueueUserWorkItem(state =>
            {
                var ret = ServicesTool.WeightService.ReconnectScale();
                PrintLog("信息", ret ? "称重启成功！" : "称重启失败！");
                SetButtonStatus(true);
            });
        }

        private void BtnWeightScan_OnClick(object sender, RoutedEventArgs e)
        {
            // A status below 1 is taken as scale not open, so reading is refused before any button
            // is disabled.
            if (ServicesTool.WeightService.GetStatus() < 1)
            {
                PrintLog("提示", "请先开启称");
                return;
            }
            PrintLog("信息", "开始获取========");
            SetButtonStatus(false);
            ThreadPool.QueueUserWorkItem(state =>
            {
                var result = ServicesTool.WeightService.ScanPacket();
                // A null result ends quietly: the buttons come back and nothing is logged.
                if (result == null)
                {
                    SetButtonStatus(true);
                    return;
                }

                // The weight is only logged, in grams; unlike the volume page, no text box is
                // filled.
                PrintLog("信息", "获取成功： 重量: " + result.Weight + " g");
                SetButtonStatus(true);
            });
        }

        private void BtnWeightSetting_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在更新参数");
            // An empty box leaves the stored parameters unchanged and logs only the start message.
            if (!string.IsNullOrEmpty(TbParamsConfig.Text))
            {
                ScanConfigParam.DeviceWeightParams = TbParamsConfig.Text;
                PrintLog("信息", "参数更新完成" + ScanConfigParam.DeviceWeightParams);
            }
        }

        /// <summary>
        /// UI打印日志
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void PrintLog(string key, string value)
        {
            // Appends a timestamped line in local time and keeps the log scrolled to the newest
            // entry.
            Execute.OnUiThread(() =>
            {
                RunWeightLog.Text += "[" + key + "]: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + value + "\n";
                RtbWeightLog.ScrollToEnd();
            }, true);
        }

        private void SetButtonStatus(bool flag)
        {
            // Sets all six buttons together, so only one scale action can be started from this
            // page at a time.
            Execute.OnUiThread(() =>
            {
                BtnWeightRefresh.IsEnabled = flag;
                BtnWeightOpenScale.IsEnabled = flag;
                BtnWeightCloseScale.IsEnabled = flag;
                BtnWeightRestartScale.IsEnabled = flag;
                BtnWeightScan.IsEnabled = flag;
                BtnWeightSetting.IsEnabled = flag;
            }, false);
        }
    }
}
