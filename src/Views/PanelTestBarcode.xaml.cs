/*
 * Gives a manual test panel for the barcode camera through the statically imported BarcodeService.
 * Each camera button logs a message, disables all buttons, runs the blocking service call on a
 * ThreadPool thread, logs the outcome and re-enables the buttons. Every control update from those
 * worker threads goes through Execute.OnUiThread. The panel also shows and edits the
 * DeviceBarcodeParams text stored in ScanConfigParam.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TorviTro.Scan.Common.Config;
using static TorviTro.Scan.Common.Config.ServicesTool;
using TorviTroCommon.Common.Common;
using ThreadPool = System.Threading.ThreadPool;

namespace TorviTro.Scan.Views
{
    /// <summary>
    /// PanelTestBarcode.xaml 的交互逻辑
    /// </summary>
    public partial class PanelTestBarcode : UserControl
    {
        public PanelTestBarcode()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            InitBarcodeParams();
        }

        private void InitBarcodeParams()
        {
            // An empty or null stored value leaves whatever text the XAML gave TbParamsConfig.
            if (!string.IsNullOrEmpty(ScanConfigParam.DeviceBarcodeParams))
            {
                TbParamsConfig.Text = ScanConfigParam.DeviceBarcodeParams;
            }
        }

        private void BtnBarcodeRefresh_OnClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Disabling every button before queuing stops a second camera operation from starting
        /// while this one is still running on the pool thread.
        /// </summary>
        private void BtnBarcodeOpenCamera_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在开启相机"); //正在开启相机
            SetButtonStatus(false);
            ThreadPool.QueueUserWorkItem(state =>
            {
                bool bRet = BarcodeService.ConnectCamera();
                PrintLog("信息", bRet ? "相机开启成功！" : "相机开启失败！");
                SetButtonStatus(true);
            });
        }

        private void BtnBarcodeCloseCamera_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在关闭相机"); //正在关闭相机
            SetButtonStatus(false);
            ThreadPool.QueueUserWorkItem(state =>
            {
                bool bRet = BarcodeService.DisconnectCamera();
                PrintLog("信息", bRet ? "相机关闭成功！" : "相机关闭失败！");
                SetButtonStatus(true);
            });
        }

        private void BtnBarcodeRestartCamera_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在重启相机"); //正在重启相机
            SetButtonStatus(false);
            ThreadPool.QueueUserWorkItem(state =>
            {
                bool bRet = BarcodeService.ReconnectCamera();
                PrintLog("信息", bRet ? "相机重启成功！" : "相机重启失败！");
                SetButtonStatus(true);
            });
        }

        private void BtnBarcodeScan_OnClick(object sender, RoutedEventArgs e)
        {
            // A status below 1 is treated as "camera not open". The handler logs a prompt and
            // returns before disabling any button, so no pool work is queued.
            if (BarcodeService.GetStatus() < 1)
            {
                PrintLog("提示", "请先开启相机");
                return;
            }

            PrintLog("信息", "开始获取条码信息========");

            SetButtonStatus(false);
            ThreadPool.QueueUserWorkItem(state =>
            {
                var packetInfo = BarcodeService.ScanPacket();
                // A null packet re-enables the buttons and returns without logging anything or
                // changing the shown barcode and images.
                if (packetInfo == null)
                {
                    SetButtonStatus(true);
                    return;
                }

                PrintLog("信息",
                    "获取成功： 条码: " + packetInfo.Barcode + " , 条码个数: " + packetInfo.BarcodeList.Count + " , 记录时间: " + packetInfo.ReceiveTime);

                Execute.OnUiThread(() => 
                { 
                    TbBarcodeInfo.Text = packetInfo.Barcode; 
                });

                // Each image is assigned only when present, so a packet with no second image
                // leaves the previous scan's image on screen.
                var img1 = packetInfo.ImageData1;
                if (img1 != null)
                {
                    Execute.OnUiThread(() => BarcodeImageContent1.Source = img1);
                }

                var img2 = packetInfo.ImageData2;
                if (img2 != null)
                {
                    Execute.OnUiThread(() => BarcodeImageContent2.Source = img2);
                }

                SetButtonStatus(true);
            });
        }

       
        private void BtnBarcodeSetting_OnClick(object sender, RoutedEventArgs e)
        {
            PrintLog("信息", "正在更新参数");
            // Empty text is ignored and the stored value is kept. This handler only updates
            // ScanConfigParam.DeviceBarcodeParams and makes no call to BarcodeService.
            if (!string.IsNullOrEmpty(TbParamsConfig.Text))
            {
                ScanConfigParam.DeviceBarcodeParams = TbParamsConfig.Text;
                

                PrintLog("信息", "参数更新完成" + ScanConfigParam.DeviceBarcodeParams);
            }
        }

        /// <summary>
        /// Safe to call from any thread, because the append is marshalled to the UI thread. Each
        /// entry is added as one line in the form "[key]: yyyy-MM-dd HH:mm:ss - value", and the log
        /// box is then scrolled to the end.
        /// </summary>
        private void PrintLog(string key, string value)
        {
            Execute.OnUiThread(() =>
            {
                RunBarcodeLog.Text += "[" + key + "]: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + value + "\n";
                RtbBarcodeLog.ScrollToEnd();
            }, true);
        }

        /// <summary>
        /// Enables or disables all six panel buttons together, including refresh and setting, by
        /// marshalling to the UI thread so worker callbacks can call it.
        /// </summary>
        private void SetButtonStatus(bool flag)
        {
            Execute.OnUiThread(() =>
            {
                BtnBarcodeRefresh.IsEnabled = flag;
                BtnBarcodeOpenCamera.IsEnabled = flag;
                BtnBarcodeCloseCamera.IsEnabled = flag;
                BtnBarcodeRestartCamera.IsEnabled = flag;
                BtnBarcodeScan.IsEnabled = flag;
                BtnBarcodeSetting.IsEnabled = flag;
            });
        }
    }
}
