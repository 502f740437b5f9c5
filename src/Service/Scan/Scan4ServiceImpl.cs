/*
 * Runs scan mode 4. It collects a barcode from a hand scanner or a barcode camera, optionally adds
 * weight and size readings, checks them against limits, and sends one request to the server. When
 * the server answers, it writes the sort result onto the most recent scanned record. Prepared
 * connects the enabled devices, subscribes a tick handler that pushes the live weight, subscribes
 * a server-message handler, and can start a reminder timer; Dispose releases the same things.
 * State shared with the rest of the program lives in ScanWorkingParam: IsBroking blocks scanning
 * while a reminder is open, and LastRequestTime with IsRequestStatus throttles requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorviTro.Net.Tcp;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Common.Message;
using TorviTro.Scan.Common.Utils;
using TorviTro.Scan.Service.Common;
using TorviTro.Ui.Dialog;
using TorviTroCommon.Business;
using TorviTroCommon.Common.Common;
using TorviTroCommon.Common.Eargs;
using TorviTroCommon.Common.Log;
using TorviTroCommon.Common.Utils;
using TorviTroNet.Services.NetClient.Eargs;
using Timer = System.Timers.Timer;

namespace TorviTro.Scan.Service.Scan
{
    public class Scan4ServiceImpl : IScanService
    {
        /// <summary>
        /// Kept so that Dispose can unsubscribe the very same delegate instance, because a lambda
        /// written again there would not match.
        /// </summary>
        private EventHandler<EargsTimeTick> _tickHandler;
        /// <summary>
        /// Holds the latest reminder timer. Dispose sets it to null, and the dialog-close callback
        /// checks for null, which is how the reminder cycle stops after Dispose.
        /// </summary>
        private Timer _remindTimer;

        public List<UiWidgetInfo> LoadLeftUi()
        {
            // ExdActionInfo is hidden; every other left-panel widget is shown and enabled.
            return new List<UiWidgetInfo>
            {
                new UiWidgetInfo {Name = "ExdProductionInfo", IsShow = true, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "ExdOperateInfo", IsShow = true, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "ExdActionInfo", IsShow = false, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "ExdParamsInfo", IsShow = true, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "ExdMessageTip", IsShow = true, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "GridWvInfo", IsShow = true, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "SlotInfo", IsShow = true, IsEnable = true, Model = 0}
            };
        }

        public List<UiWidgetInfo> LoadRightUi()
        {
            // The weight and volume table columns are shown only when the matching feature is
            // enabled in config.
            return new List<UiWidgetInfo>
            {
                new UiWidgetInfo {Name = "ChangeTabIndex", Model = 0},
                new UiWidgetInfo {Name = "ChangePageToolShow", IsShow = true},
                new UiWidgetInfo {Name = "ChangeTableWeightShow", IsShow = ScanConfigParam.IsWeightEnable},
                new UiWidgetInfo {Name = "ChangeTableVolumeShow", IsShow = ScanConfigParam.IsVolumeEnable}
            };
        }

        public List<UiButtonInfo> LoadActionUi()
        {
            // Mode 4 has no action buttons, so callers receive null rather than an empty list.
            return null;
        }

        /**
        * 扫描枪扫码处理
        */
        public void Prepared()
        {
            // With manual scanning the barcode arrives typed from the scanner, so the barcode
            // camera is configured and connected only when manual scanning is off, with its
            // parameters set before connecting.
            if (!ScanConfigParam.IsManualScanEnable)
            {
                ServicesTool.BarcodeService.SetCameraParams(ScanUtil.GetBarcodeParams());
                ServicesTool.BarcodeService.ConnectCamera();
            }

            //如果启动称重功能
            if (ScanConfigParam.IsWeightEnable)
            {
                ServicesTool.WeightService.SetScaleParams(ScanUtil.GetScaleParams());
                ServicesTool.WeightService.ConnectScale();
            }

            //如果启动体积功能
            if (ScanConfigParam.IsVolumeEnable)
            {
                ServicesTool.VolumeService.ConnectCamera();
                ServicesTool.VolumeService.SetCameraParams(ScanUtil.GetVolumeParams());
            }

            //上传图片方式
            if (ScanConfigParam.IsImageUpload)
            {
                ServicesTool.UploadService.Set(ScanUtil.GetFtpParams());
                ServicesTool.UploadService.Connect();
            }

            // This handler is removed again in Dispose. With weighing off it still pushes an empty
            // live weight on every tick, which clears the display.
            _tickHandler = (sender, tick) =>
            {
                if (ScanConfigParam.IsWeightEnable)
                {
                    //4号程序 实时重量
                    Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent,
                        new SortInfo {RealTimeWeight = ServicesTool.WeightService.Watch()});
                }
                else
                {
                    Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent,
                        new SortInfo {RealTimeWeight = ""});
                }
            };
            // The tick manager is shared across the program, so this subscription lasts until
            // Dispose removes the stored delegate.
            ServerTimeTickManager.Instance.OnServerTimeTickEvent += _tickHandler;

            //监听Tcp服务端发来的消息
            ScanServerMsgReceiver.Instance.OnMsgReceivedEvent += OnMsgReceivedEvent;

            if (ScanConfigParam.IsRemindEnable)
            {
                // RemindCycle is in minutes, so for example a value of 30 gives a timer of
                // 1,800,000 ms.
                ScheduleNextReminder(TimeSpan.FromMinutes(ScanConfigParam.RemindCycle));
            }
        }

        /// <summary>
        /// Schedules one reminder with a one-shot timer. When it fires, the timer stops and
        /// disposes itself, then the dialog is shown on the UI thread. The next timer is created
        /// only when the dialog closes, so each cycle is measured from the moment a dialog closes,
        /// not from when the last one opened.
        /// </summary>
        private void ScheduleNextReminder(TimeSpan delay)
        {
            // The local is captured by the Elapsed handler so that it stops and disposes the timer
            // that actually fired, even if _remindTimer has been replaced or set to null by then.
            var newTimer = _remindTimer = new Timer(delay.TotalMilliseconds);
            newTimer.Elapsed += (s, e) =>
            {
                newTimer.Stop();
                newTimer.Dispose();

                // Elapsed runs on a thread-pool thread, and the dialog must be built on the UI
                // thread.
                Execute.OnUiThread(() =>
                {
                    var showHandle = new DialogLoading(ScanConfigParam.RemindContent,
                        () =>
                        {
                            // Closing the dialog always lifts the scan block, whatever the dialog
                            // set it to, and then starts the next cycle with the same delay unless
                            // the service was disposed meanwhile.
                            ScanWorkingParam.IsBroking = false;
                            if (_remindTimer != null) ScheduleNextReminder(delay);
                        },
                        ScanConfigParam.RemindShowTimes,
                        ScanConfigParam.RemindCloseBtnShow,
                        ScanConfigParam.RemindLoadingShow,
                        ScanConfigParam.RemindCloseAnywhere);

                    showHandle.SetColor(
                        StrUtil.GetBrushFromColor(ScanConfigParam.RemindContentBackground),
                        StrUtil.GetBrushFromColor(ScanConfigParam.RemindContentColor));
                    showHandle.SetSize(ScanConfigParam.RemindSize);

                    // Set after the dialog is built and before it is shown, so while the dialog is
                    // open Scan returns early if RemindBrokeExecute is true.
                    ScanWorkingParam.IsBroking = ScanConfigParam.RemindBrokeExecute;

                    // The result is not awaited; the close callback above is what lifts the block
                    // and starts the next cycle.
                    Dialog.Show(showHandle, "MainWindow").GetResultAsync<bool>();
                }, false);
            };
            // AutoReset is turned off before Start, so each timer fires exactly once.
            newTimer.AutoReset = false;
            newTimer.Start();
        }

        /// <summary>
        /// 服务器消息通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMsgReceivedEvent(object sender, EargsChannelRecv e)
        {
            // The payload is decoded as UTF-8 JSON. A parse error, or a payload that is not a JSON
            // object (which makes the cast throw), lands in the catch, where it is logged and the
            // message is dropped.
            try
            {
                var jsonStr = System.Text.Encoding.UTF8.GetString(e.Content);
                var jObject = (JObject)JsonConvert.DeserializeObject(jsonStr);
                var action = NetMsgUtil.GetElement("ServiceName", jObject);
                // A message without a ServiceName is ignored.
                if (string.IsNullOrEmpty(action)) return;

                switch (action)
                {
                    // AckLogin is accepted here but triggers no action.
                    case "AckLogin":

                        break;

                    case "SortResult":
                        var weight = NetMsgUtil.GetElement("weight", jObject);
                        // The server's weight goes to the display before the barcode is compared,
                        // so it is shown even when the result does not match the last record.
                        Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent,
                            new SortInfo {Weight = weight});

                        //4号程序 称重反馈分拣结果
                        var bc = NetMsgUtil.GetElement("barcode", jObject);
                        var slot = NetMsgUtil.GetElement("factualSlot", jObject);
                        var des = NetMsgUtil.GetElement("des", jObject);
                        var msg = NetMsgUtil.GetElement("msg", jObject);
                        var errorCode = NetMsgUtil.GetElement("errorCode", jObject);
                        // The success voice plays when msg contains either success marker; a null
                        // msg or any other text plays the error voice.
                        if (msg != null && (msg.Contains("成功") || msg.Contains("SmSuccess")))
                            VoiceUtil.PlayReceiveSuccessVoice();
                        else
                            VoiceUtil.PlayReceiveErrorVoice();

                        //4号程序从服务器获取称重结果
                        var lastInfo = ScanWorkingParam.ScannedInfos.LastOrDefault();
                        // Only the newest scanned record is updated, and only when its barcode
                        // equals the result's barcode, so a result for an earlier record changes
                        // nothing.
                        if (lastInfo != null && lastInfo.Barcode.Equals(bc))
                        {
                            // An empty weight from the server keeps the weight already stored on
                            // the record.
                            if (!string.IsNullOrEmpty(weight))
                            {
                                lastInfo.Weight = weight;
                            }

                            if (!string.IsNullOrEmpty(des))
                            {
                                des = "[" + des + "]";
                            }

                            // For example, slot "12" and des "A" give Desc "12[A]"; with an empty
                            // des the result is just "12".
                            lastInfo.Desc = slot + des;
                        }
                        break;

                    case "GetWeight":
                        // GetWeight only refreshes the weight shown on the display and changes no
                        // record.
                        weight = NetMsgUtil.GetElement("weight", jObject);
                        Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent,
                            new SortInfo {Weight = weight});
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("OnMsgReceivedEvent", "解析Json数据出错：" + ex.Message);
            }
        }

        /// <summary>
        /// 采集称重信息
        /// </summary>
        /// <param name="barcode"></param>
        public void Scan(string barcode = "")
        {
            // While a reminder blocks scanning, every scan is dropped without any message.
            if (ScanWorkingParam.IsBroking)
            {
                return;
            }

            PacketInfo cameraPacketInfo;
            //手动扫描
            if (ScanConfigParam.IsManualScanEnable)
            {
                //判断条码信息
                if (string.IsNullOrEmpty(barcode))
                {
                    return;
                }

                // A typed barcode becomes a packet with that single code in its list, stamped with
                // the current time.
                cameraPacketInfo = new PacketInfo {Barcode = barcode};
                cameraPacketInfo.BarcodeList.Add(barcode);
                cameraPacketInfo.ReceiveTime = DateTime.Now;
            }
            else
            {
                //条码检测
                if (ServicesTool.BarcodeService.GetStatus() == 0)
                {
                    return;
                }

                cameraPacketInfo = ServicesTool.BarcodeService.ScanPacket();
                if (cameraPacketInfo == null) return;
                // All decoded codes are joined with commas, so for example ["A","B"] becomes
                // "A,B".
                barcode = string.Join(",", cameraPacketInfo.BarcodeList);
            }

            //检测外键
            var (uuid, codes) = StrUtil.SplitBarcode(barcode);
            // When SplitBarcode returns a uuid, the packet's barcode list is rebuilt from the
            // remaining codes, and the first code becomes the main barcode. For example, codes
            // "A,B" give Barcode "A" and list [A,B].
            if (!string.IsNullOrEmpty(uuid))
            {
                cameraPacketInfo.Uuid = uuid;
                var barArr = codes.Split(",");
                cameraPacketInfo.Barcode = barArr[0];
                cameraPacketInfo.BarcodeList = new List<string>(barArr);
                barcode = codes;
            }

            //如果启动称重功能
            if (ScanConfigParam.IsWeightEnable && ServicesTool.WeightService.GetStatus() == 0)
            {
                Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent,
                    new SortInfo {Msg = "请重启程序以初始化称重模块"});
                Thread.Sleep(3000);

                return;
            }

            //如果启动体积功能
            if (ScanConfigParam.IsVolumeEnable && ServicesTool.VolumeService.GetStatus() == 0)
            {
                Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent,
                    new SortInfo {Msg = "请重启程序以初始化体积模块"});
                Thread.Sleep(3000);

                return;
            }

            // Records where the barcode came from, and travels with the request below.
            var bcSource = ScanConfigParam.IsManualScanEnable ? "scanner" : "camera";

            //过滤无效数据
            if (string.IsNullOrEmpty(barcode) || barcode.Length < 8)
            {
                return;
            }

            //相同数据两秒蹲守
            if (!ScanUtil.CheckBarcodeIsRequested(cameraPacketInfo.BarcodeList))
            {
                return;
            }

            var now = DateTime.Now;
            var interval = now - ScanWorkingParam.LastRequestTime;
            // Requests are throttled by the time since LastRequestTime. Under 500 ms the scan is
            // dropped. Over 1500 ms a pending-request flag counts as stale and is cleared. In
            // between, a pending flag drops the scan. For example, 800 ms with the flag set
            // returns here or below, while 1600 ms clears the flag and continues.
            if (interval.TotalMilliseconds < 500)
            {
                Logger.LogDebug(nameof(Scan), "TotalMilliseconds<500");
                return;
            }

            if (interval.TotalMilliseconds > 1500) //超时
            {
                ScanWorkingParam.IsRequestStatus = false;
            }

            //判定请求状态
            if (ScanWorkingParam.IsRequestStatus)
            {
                return;
            }

            if (ScanConfigParam.IsWeightEnable)
            {
                var weightStart = DateTime.Now;
                Logger.LogDebug(nameof(Scan), $"[{barcode}] 准备获取重量");
                var weightPacket = ServicesTool.WeightService.ScanPacket();
                // A missing weight reading does not stop the scan: it goes on with "0", and the
                // limit check below decides whether to send.
                if (weightPacket == null)
                {
                    Logger.LogError(nameof(Scan), $"[{barcode}] 暂无重量信息");
                    Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent,
                        new SortInfo {Msg = "暂无重量信息"});
                    TipUtil.CreateTip("无重量", 2);

                    weightPacket = new PacketInfo {Weight = "0"};
                }

                //检测重量数据合法性
                var weight = StrUtil.ConvertToDouble(weightPacket.Weight);
                var apiWeightCheck = ScanUtil.CheckWeightLimits(weight);
                // A result of 1 means too light and any other nonzero value means too heavy; both
                // stop the send.
                if (apiWeightCheck != 0)
                {
                    var apiWeightErr = apiWeightCheck == 1 ? "重量超轻" : "重量超重";
                    Logger.LogError(nameof(Scan), $"[{barcode}] {apiWeightErr}：{weightPacket.Weight}");
                    Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent,
                        new SortInfo {Msg = apiWeightErr + "：" + weightPacket.Weight});
                    TipUtil.CreateTip(apiWeightErr, 2);

                    return;
                }

                // The weight is copied onto the packet only after it passes the limit check.
                cameraPacketInfo.Weight = weightPacket.Weight;
                var weightInterval = DateTime.Now - weightStart;
                Logger.LogDebug(nameof(Scan), $"[{barcode}] 称重完成： {cameraPacketInfo.Weight}, 耗时： {weightInterval.TotalMilliseconds:F0}ms");
                Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent,
                    new SortInfo {Msg = "重量就绪！耗时： " + weightInterval.TotalMilliseconds.ToString("F0") + "ms"});
            }

            if (ScanConfigParam.IsVolumeEnable)
            {
                // A typed barcode carries no sizes, so they are read from the volume camera; a
                // barcode camera's packet already holds its own.
                if (ScanConfigParam.IsManualScanEnable)
                {
                    var volumePacket = ServicesTool.VolumeService.ScanPacket();
                    if (volumePacket != null)
                    {
                        cameraPacketInfo.Length = volumePacket.Length;
                        cameraPacketInfo.Width = volumePacket.Width;
                        cameraPacketInfo.Height = volumePacket.Height;
                        cameraPacketInfo.Volume = volumePacket.Volume;
                    }
                }

                // The size strings are parsed to numbers only for the limit check; the packet
                // keeps its string values unless they are adjusted below.
                double volume = StrUtil.ConvertToDouble(cameraPacketInfo.Volume);
                double length = StrUtil.ConvertToDouble(cameraPacketInfo.Length);
                double width = StrUtil.ConvertToDouble(cameraPacketInfo.Width);
                double height = StrUtil.ConvertToDouble(cameraPacketInfo.Height);

                //检测体积合法性
                var apiVolumeCheck = ScanUtil.CheckVolumeOrSizeLimits(length, width, height, volume);
                if (apiVolumeCheck != 0)
                {
                    var apiVolumeErr = apiVolumeCheck == 1 ? "体积过小" : "体积超长";
                    Logger.LogDebug(nameof(Scan), $"[{barcode}] {apiVolumeErr}： {cameraPacketInfo.Volume}");
                    Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent,
                        new SortInfo {Msg = apiVolumeErr + ":" + cameraPacketInfo.Volume});
                    TipUtil.CreateTip(apiVolumeErr, 2);

                    // Only the too-small case goes on: the sizes are raised by
                    // AdjustSizeWithinLimits and written back as strings, while the Volume string
                    // is left as it was. Any other nonzero result drops the scan.
                    if (apiVolumeCheck == 1)
                    {
                        ScanUtil.AdjustSizeWithinLimits(ref length, ref width, ref height);
                        cameraPacketInfo.Length = length.ToString();
                        cameraPacketInfo.Width = width.ToString();
                        cameraPacketInfo.Height = height.ToString();
                    }
                    else
                    {
                        return;
                    }
                }

                Logger.LogDebug(nameof(Scan), $"[{barcode}] 体积就绪： {cameraPacketInfo.Volume}");
                Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent,
                    new SortInfo {Msg = "体积就绪! "});
            }

            Logger.LogDebug(nameof(Scan), $"[{barcode}] 准备发送请求");

            // Overwrites the main barcode with the full barcode string, so after a uuid split or a
            // camera read it may hold several comma-joined codes.
            cameraPacketInfo.Barcode = barcode;
            ScanUtil.SendMessage(cameraPacketInfo, bcSource, 1000);

            // The record-count event is pushed before the message panel is updated with the sent
            // packet's details.
            Broadcast.PushBroadcast(BroadcastTool.UpdateRecordEvent, 1);
            Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, ScanUtil.CreateSortInfo(cameraPacketInfo));
            Logger.LogInfo(nameof(Scan), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") +
                                           "发送条码  " + barcode + " 重量：" + cameraPacketInfo.Weight + " 体积：" + cameraPacketInfo.Volume);
        }

        public void Dispose()
        {
            // Each device is released under the same config flag that Prepared used, so these
            // flags must not change between the two calls.
            if (!ScanConfigParam.IsManualScanEnable) ServicesTool.BarcodeService.DisconnectCamera();
            if (ScanConfigParam.IsWeightEnable) ServicesTool.WeightService.DisconnectScale();
            if (ScanConfigParam.IsVolumeEnable) ServicesTool.VolumeService.DisconnectCamera();
            if (ScanConfigParam.IsImageUpload) ServicesTool.UploadService.Disconnect();
            ServerTimeTickManager.Instance.OnServerTimeTickEvent -= _tickHandler;
            ScanServerMsgReceiver.Instance.OnMsgReceivedEvent -= OnMsgReceivedEvent;
            // Disposing stops a timer that has not fired yet. Setting the field to null keeps a
            // dialog that is still open from scheduling another reminder when it closes.
            _remindTimer?.Dispose();
            _remindTimer = null;
        }
    }
}
