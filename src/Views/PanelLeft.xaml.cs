/*
 * Drives the left panel of the scan view. It shows device status, production counters and the
 * latest scan result, and it lets the operator start a manual scan. On Loaded it copies config
 * into the view model, hooks five handlers onto the shared server time tick and registers for the
 * two SortInfo broadcasts; OnUnloaded removes only the tick handlers. Layout and action buttons
 * come from ScanService lists applied by OnUpdateUi and OnCreateUi, and _translates keeps each
 * button's language key so a language change can translate it again. Pressing Enter in the barcode
 * box queues ScanService.Scan on the thread pool, guarded by ScanWorkingParam.IsLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using HandyControl.Controls;
using TorviTro.Language.Extension;
using TorviTro.Net.Tcp;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.ViewModels;
using TorviTroCommon.Business;
using TorviTroCommon.Common.Common;
using TorviTroCommon.Common.Eargs;
using TorviTroCommon.Common.Log;
using TorviTroCommon.Common.Utils;
using Button = System.Windows.Controls.Button;
using MessageBox = HandyControl.Controls.MessageBox;

namespace TorviTro.Scan.Views
{
    public partial class PanelLeft
    {
        /// <summary>
        /// Taken from the DataContext that InitializeComponent sets up. It stays null when that
        /// object is not a PanelLeftViewModel, and OnLoaded then throws on its first line.
        /// </summary>
        private readonly PanelLeftViewModel _vm;

        /// <summary>
        /// Reused on each disk refresh; its DiskName is set again from config before every Sync.
        /// </summary>
        private readonly DiskInfo _diskInfo = new DiskInfo();
        /// <summary>
        /// SortCount at the previous efficiency refresh, used as the baseline for the next rate. It
        /// starts at 0, so the first rate covers every sort counted so far.
        /// </summary>
        private long _lastSortCount;
        /// <summary>
        /// Set when the panel is constructed, not when it loads, so the working time counts from
        /// construction.
        /// </summary>
        private readonly DateTime _startTime = DateTime.Now;

        /// <summary>
        /// Tick counts per throttled handler, keyed by handler name; see CheckTaskCounter.
        /// </summary>
        private readonly Dictionary<string, int> _counter = new Dictionary<string, int>();
        /// <summary>
        /// Maps each button's untranslated Content key to its UiButtonInfo, so a language change
        /// can look the key up and translate it again.
        /// </summary>
        private readonly Dictionary<string, UiButtonInfo> _translates = new Dictionary<string, UiButtonInfo>();

        public PanelLeft()
        {
            InitializeComponent();
            _vm = DataContext as PanelLeftViewModel;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Removes the tick handlers that OnLoaded adds, so the next Loaded adds them once again.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ServerTimeTickManager.Instance.OnServerTimeTickEvent -= ServerTimeTickEventHandler;
            ServerTimeTickManager.Instance.OnServerTimeTickEvent -= RefreshEfficiencyHandler;
            ServerTimeTickManager.Instance.OnServerTimeTickEvent -= RefreshWorkTimeHandler;
            ServerTimeTickManager.Instance.OnServerTimeTickEvent -= RefreshDiskUsageHandler;
            ServerTimeTickManager.Instance.OnServerTimeTickEvent -= RefreshPictureCountHandler;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _vm.IsManualScan = ScanConfigParam.IsManualScanEnable;
            _vm.IsWeight = ScanConfigParam.IsWeightEnable;
            _vm.IsVolume = ScanConfigParam.IsVolumeEnable;
            _vm.PlatId = ScanConfigParam.PlatId;
            _vm.IsRepeatValid = ScanConfigParam.IsRepeatValid;

            // Shows the worker name when one is set and falls back to the worker number.
            _vm.WorkerNumber = string.IsNullOrEmpty(ScanWorkingParam.WorkerName)
                ? ScanWorkingParam.WorkerNumber
                : ScanWorkingParam.WorkerName;

            Execute.OnUiThread(() =>
            {
                // All four indicators start red; ServerTimeTickEventHandler turns each one green
                // once its device reports as up.
                ServerStatus.Background = Brushes.Red;
                CameraStatus.Background = Brushes.Red;
                WeightStatus.Background = Brushes.Red;
                VolumeStatus.Background = Brushes.Red;

                TxtBarcode.Focus();
            }, false);

            ServerTimeTickManager.Instance.OnServerTimeTickEvent += ServerTimeTickEventHandler;
            ServerTimeTickManager.Instance.OnServerTimeTickEvent += RefreshEfficiencyHandler;
            ServerTimeTickManager.Instance.OnServerTimeTickEvent += RefreshWorkTimeHandler;
            ServerTimeTickManager.Instance.OnServerTimeTickEvent += RefreshDiskUsageHandler;
            ServerTimeTickManager.Instance.OnServerTimeTickEvent += RefreshPictureCountHandler;

            // Uninstalled before registering, so each Loaded sets up the handler under this event
            // name afresh.
            Broadcast.UninstallBroadcast(BroadcastTool.UpdateSortInfoEvent);
            Broadcast.RegisterBroadcast<SortInfo>(BroadcastTool.UpdateSortInfoEvent, OnUpdateSortInfoEvent);

            Broadcast.UninstallBroadcast(BroadcastTool.UpdateMsgInfoEvent);
            Broadcast.RegisterBroadcast<SortInfo>(BroadcastTool.UpdateMsgInfoEvent, OnUpdateMsgInfoEvent);

            OnUpdateUi(ServicesTool.ScanService.LoadLeftUi());
            OnCreateUi(ServicesTool.ScanService.LoadActionUi());

            // The changed property's name is used as the language key. Only keys saved by
            // CreateActionButton are translated again; all other keys are ignored.
            LangUtil.LangChangeEvent((s, f) => {
                if (_translates.ContainsKey(f.PropertyName)) {
                    _translates[f.PropertyName].Content = f.PropertyName.GetLang();
                }
            });
        }

        private void OnUpdateMsgInfoEvent(SortInfo sortInfo)
        {
            if (sortInfo == null)
            {
                return;
            }

            // Fields left null in sortInfo keep their current text, so a partial update changes
            // only the values it carries.
            Execute.OnUiThread(() =>
            {
                if (sortInfo.Barcode != null) TxtBarcode.Text = sortInfo.Barcode;
                if (sortInfo.FactualSlot != null) TxtSlot.Text = sortInfo.FactualSlot;
                if (sortInfo.Weight != null) TxtWeight.Text = sortInfo.Weight;
                if (sortInfo.RealTimeWeight != null) TxtCurWeight.Text = sortInfo.RealTimeWeight;
                if (sortInfo.Volume != null) TxtCurVolume.Text = sortInfo.Volume;
                if (sortInfo.Length != null) TxtCurLength.Text = sortInfo.Length;
                if (sortInfo.Width != null) TxtCurWidth.Text = sortInfo.Width;
                if (sortInfo.Height != null) TxtCurHeight.Text = sortInfo.Height;
                if (sortInfo.Msg != null) TxtStatus.Text = sortInfo.Msg;
            }, false);
        }

        private void OnUpdateSortInfoEvent(SortInfo sortInfo)
        {
            if (sortInfo == null)
            {
                return;
            }

            OnUpdateMsgInfoEvent(sortInfo);
            // Only the full sort update refreshes the sort counter; message-only updates leave it
            // unchanged.
            Execute.OnUiThread(() => { TxtStatics.Content = ScanWorkingParam.SortCount; }, false);
        }

        private void DoUpdateUiElement(Expander expander, UiWidgetInfo widget)
        {
            expander.Visibility = widget.IsShow ? Visibility.Visible : Visibility.Collapsed;
            expander.IsEnabled = widget.IsEnable;
            // Model 0 means expanded; any other value collapses the expander.
            expander.IsExpanded = widget.Model == 0;

            // Index is 1-based, and 0 keeps the current position. For example, Index 1 removes the
            // expander and inserts it at position 0, the top. Only children of ExdContainer are
            // moved, and an Index past the remaining child count makes Insert throw.
            if (widget.Index != 0)
            {
                if (ExdContainer.Children.Contains(expander))
                {
                    ExdContainer.Children.Remove(expander);
                    ExdContainer.Children.Insert(widget.Index - 1, expander);
                }
            }
        }

        private void DoUpdateUiElement(Grid grid, UiWidgetInfo widget)
        {
            grid.Visibility = widget.IsShow ? Visibility.Visible : Visibility.Collapsed;
            grid.IsEnabled = widget.IsEnable;
        }

        private void DoUpdateUiElement(DockPanel panel, UiWidgetInfo widget)
        {
            panel.Visibility = widget.IsShow ? Visibility.Visible : Visibility.Collapsed;
            panel.IsEnabled = widget.IsEnable;
        }

        private void OnUpdateUi(List<UiWidgetInfo> widgets)
        {
            if (widgets == null)
            {
                return;
            }

            foreach (var widget in widgets)
            {
                // Names not listed here are ignored; the name SlotInfo maps to the DpSlotInfo
                // panel.
                switch (widget.Name)
                {
                    case "ExdProductionInfo":
                        DoUpdateUiElement(ExdProductionInfo, widget);
                        break;
                    case "ExdOperateInfo":
                        DoUpdateUiElement(ExdOperateInfo, widget);
                        break;
                    case "ExdActionInfo":
                        DoUpdateUiElement(ExdActionInfo, widget);
                        break;
                    case "ExdParamsInfo":
                        DoUpdateUiElement(ExdParamsInfo, widget);
                        break;
                    case "ExdMessageTip":
                        DoUpdateUiElement(ExdMessageTip, widget);
                        break;
                    case "GridWvInfo":
                        DoUpdateUiElement(GridWvInfo, widget);
                        break;
                    case "SlotInfo":
                        DoUpdateUiElement(DpSlotInfo, widget);
                        break;
                }
            }
        }

        /// <summary>
        /// A null list adds no buttons. Each call replaces the buttons of the call before.
        /// </summary>
        private void OnCreateUi(List<UiButtonInfo> buttons)
        {
            WpActionList.Children.Clear();
            _translates.Clear();
            if (buttons == null)
            {
                return;
            }

            foreach (var button in buttons)
            {
                CreateActionButton(button);
            }
        }

        private void CreateActionButton(UiButtonInfo btn)
        {
            if (btn == null) return;

            // A button without content gets the literal label Button and no language key, so its
            // text is never translated again.
            if (string.IsNullOrEmpty(btn.Content))
            {
                btn.Content = "Button";
            }
            else
            {
                // TryAdd keeps the first button for a key. A later button with the same key is not
                // translated again when the language changes.
                _translates.TryAdd(btn.Content, btn);
                // The original key is overwritten here with its translation, which is why the key
                // is saved first.
                btn.Content = btn.Content.GetLang();
            }

            var styleKey = "ButtonPrimary";

            // Type 1 and any unlisted value keep the ButtonPrimary style.
            switch (btn.Type)
            {
                case 1:
                    styleKey = "ButtonPrimary";
                    break;
                case 2:
                    styleKey = "ButtonSuccess";
                    break;
                case 3:
                    styleKey = "ButtonInfo";
                    break;
                case 4:
                    styleKey = "ButtonWarning";
                    break;
                case 5:
                    styleKey = "ButtonDanger";
                    break;
                default:
                    break;
            }

            // TryFindResource returns null when the style key is missing, which leaves the button
            // with its default style.
            var button = new Button()
            {
                Width = 80,
                FontSize = 12,
                Margin = new Thickness(6),
                HorizontalAlignment = HorizontalAlignment.Left,
                Style = TryFindResource(styleKey) as Style,
                Cursor = Cursors.Hand
            };

            // Content is bound one way to the UiButtonInfo rather than copied, so the translation
            // set by the language handler can reach the button.
            button.SetBinding(ContentControl.ContentProperty,
                new Binding("Content") { Source = btn, Mode = BindingMode.OneWay });

            if (btn.Handler != null)
            {
                button.Click += btn.Handler;
            }

            WpActionList.Children.Add(button);
        }

        #region Handler

        private void ServerTimeTickEventHandler(object sender, EargsTimeTick args)
        {
            UpdateItemStatus(ServerStatus, NetClientUtil.Instance.IsConnected());
            // A status above zero counts as up; zero or a negative value shows red.
            UpdateItemStatus(CameraStatus, ServicesTool.BarcodeService.GetStatus() > 0);
            UpdateItemStatus(WeightStatus, ServicesTool.WeightService.GetStatus() > 0);
            UpdateItemStatus(VolumeStatus, ServicesTool.VolumeService.GetStatus() > 0);
        }

        private void UpdateItemStatus(Button element, bool flag)
        {
            Execute.OnUiThread(() => { element.Background = flag ? Brushes.Green : Brushes.Red; }, false);
        }

        /// <summary>
        /// Throttles a tick handler. It returns false and counts up while the count is below max;
        /// at max it resets to 0 and returns true. With max 120, the count runs from 0 to 120 over
        /// 120 calls, so the 121st call returns true, and so does every 121st call after it. Counts
        /// survive Unloaded, so a reloaded panel continues where it stopped.
        /// </summary>
        private bool CheckTaskCounter(string name, int max)
        {
            if (!_counter.ContainsKey(name))
            {
                _counter.Add(name, 0);
            }

            if (_counter[name] < max)
            {
                _counter[name]++;
                return false;
            }

            _counter[name] = 0;
            return true;
        }

        private void RefreshDiskUsageHandler(object sender, EargsTimeTick args)
        {
            var funcName = nameof(RefreshDiskUsageHandler);
            if (!CheckTaskCounter(funcName, 120))
            {
                return;
            }

            try
            {
                // Read from config on each refresh, so a changed disk name takes effect at the
                // next run.
                _diskInfo.DiskName = ScanConfigParam.DiskName;
                _diskInfo.Sync();

                Execute.OnUiThread(() => { DiskUsage.Content = _diskInfo.PercentText; }, false);

                // For example, a Percent of 8.5 offers cleanup, while 10 or more does not. The
                // Yes/No box is shown from this tick handler, and Yes deletes up to 5000 pictures.
                if (_diskInfo.Percent < 10f)
                {
                    var tip = "TipDiskSpaceLow".GetLang();
                    if (MessageBoxResult.Yes == MessageBox.Show(tip, "Tip", MessageBoxButton.YesNo))
                    {
                        DeleteExpiredPicture(5000);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(funcName, ex.ToString());
            }
        }

        /// <summary>
        /// Deletes at most sum files from LocalPicDir in the order GetFiles returns them, lowering
        /// PicCount by one before each delete. The path is the config directory string joined
        /// directly to the file name, so LocalPicDir must end with a directory separator. The first
        /// exception stops the loop and is logged; files already deleted stay deleted.
        /// </summary>
        private void DeleteExpiredPicture(int sum)
        {
            try
            {
                var dir = new DirectoryInfo(ScanConfigParam.LocalPicDir);
                var files = dir.GetFiles();
                for (var i = 0; i < files.Length; i++)
                {
                    if (i >= sum)
                    {
                        break;
                    }

                    ScanWorkingParam.PicCount--;
                    var path = ScanConfigParam.LocalPicDir + files[i].Name;
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(nameof(DeleteExpiredPicture), ex.ToString());
            }
        }

        private void RefreshPictureCountHandler(object sender, EargsTimeTick args)
        {
            Execute.OnUiThread(() => { PictureCount.Content = ScanWorkingParam.PicCount; }, false);
        }

        private void RefreshEfficiencyHandler(object sender, EargsTimeTick args)
        {
            var funcName = nameof(RefreshEfficiencyHandler);
            if (!CheckTaskCounter(funcName, 120))
            {
                return;
            }

            // The rate is the number of sorts since the last run times 60. For example, a
            // SortCount of 530 after a baseline of 500 gives 30 * 60 = "1800/h".
            var tempEfficiency = (ScanWorkingParam.SortCount - _lastSortCount) * 60 + "/h";
            Execute.OnUiThread(() => { Efficiency.Content = tempEfficiency; }, false);
            // The baseline moves only on runs that CheckTaskCounter lets through.
            _lastSortCount = ScanWorkingParam.SortCount;
        }

        private void RefreshWorkTimeHandler(object sender, EargsTimeTick args)
        {
            var timeSpan = DateTime.Now - _startTime;
            // Only the hour, minute and second parts are shown and whole days are dropped, so 1
            // day, 2 hours and 5 minutes shows as 02:05:00.
            var tempTime = $"{timeSpan.Hours:D2}:{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
            Execute.OnUiThread(() => { WorkingTime.Content = tempTime; }, false);
        }

        /// <summary>
        /// Runs a manual scan of the typed barcode. The checks run in order: manual mode, a
        /// non-empty barcode, then the lock. The status text is cleared before the lock check.
        /// </summary>
        private void ScanBarcodeEvent()
        {
            try
            {
                if (!ScanConfigParam.IsManualScanEnable)
                {
                    Growl.Warning("TipAutoMode".GetLang(), "");
                    return;
                }

                // Read here on the UI thread, so the worker thread scans the text as it was when
                // Enter was pressed.
                var barcode = TxtBarcode.Text;
                if (string.IsNullOrEmpty(barcode))
                {
                    Growl.Warning("TipInputBarcode".GetLang(), "");
                    return;
                }

                TxtStatus.Text = "";
                if (ScanWorkingParam.IsLock)
                {
                    Growl.Warning("TipOperating".GetLang(), "");
                    return;
                }

                // Set before queuing, so a second Enter during the scan gets the TipOperating
                // warning.
                ScanWorkingParam.IsLock = true;

                ThreadPool.QueueUserWorkItem((state =>
                {
                    try
                    {
                        ServicesTool.ScanService.Scan(barcode);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(nameof(ScanBarcodeEvent), "Catch an exception：" + ex.Message);
                    }
                    finally
                    {
                        // Released once Scan returns or throws.
                        ScanWorkingParam.IsLock = false;
                    }
                }));
            }
            catch (Exception e)
            {
                Logger.LogError(nameof(ScanBarcodeEvent), "Catch an exception：" + e.Message);
            }
        }

        #endregion


        #region  Event

        private void TxtBarcode_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter starts a scan; other keys go on to the text box.
            if (e.Key != Key.Enter) return;
            ScanBarcodeEvent();
        }

        #endregion
    }
}
