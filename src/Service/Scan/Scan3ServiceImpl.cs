/*
 * Runs one scanning station. It supplies the left, right and action panel layouts and connects the
 * barcode camera, scale, volume camera and uploader that are switched on in ScanConfigParam. Each
 * scan becomes a request sent through ScanUtil.SendMessage. Prepared must run before Scan, because
 * it connects the devices and subscribes to server messages; Dispose undoes both. Server messages
 * update the last scanned packet, push SortInfo broadcasts and play voices. The _binding flag is
 * shared by the Reset button, the message handler and Scan, and while it is true Scan shows a red
 * tip instead of sending.
 */
using HandyControl.Tools.Extension;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorviTro.Language.Extension;
using TorviTro.Net.Tcp;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Common.Message;
using TorviTro.Scan.Common.Utils;
using TorviTro.Ui.Dialog;
using TorviTroCommon.Common.Log;
using TorviTroCommon.Common.Utils;
using TorviTroNet.Services.NetClient.Eargs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using TorviTro.Scan.Service.Common;
using TorviTroCommon.Common.Common;
using Execute = TorviTroCommon.Common.Common.Execute;

namespace TorviTro.Scan.Service.Scan
{
    public class Scan3ServiceImpl : IScanService
    {
        /// <summary>
        /// The Reset button sets this false. A SortResult whose msg carries a success or binding
        /// marker sets it true, and a PlatBinding result of "true" clears it. While it is true,
        /// Scan stops before weighing or sending.
        /// </summary>
        private bool _binding = false;
        public List<UiWidgetInfo> LoadLeftUi()
        {
            return new List<UiWidgetInfo>
            {
                new UiWidgetInfo { Name = "ExdProductionInfo", IsShow = true, IsEnable = true, Model = 0 },
                new UiWidgetInfo { Name = "ExdOperateInfo", IsShow = true, IsEnable = true, Model = 0 },
                new UiWidgetInfo { Name = "ExdActionInfo", IsShow = true, IsEnable = true, Model = 0 },
                new UiWidgetInfo { Name = "ExdParamsInfo", IsShow = false, IsEnable = true, Model = 0 },
                new UiWidgetInfo { Name = "ExdMessageTip", IsShow = true, IsEnable = true, Model = 0 },
                new UiWidgetInfo { Name = "GridWvInfo", IsShow = false, IsEnable = true, Model = 0 },
                new UiWidgetInfo { Name = "SlotInfo", IsShow = true, IsEnable = true, Model = 0 }
            };
        }

        /// <summary>
        /// The weight and volume columns follow the enable flags as they are read at call time, so
        /// a flag changed afterwards shows only when this is called again.
        /// </summary>
        public List<UiWidgetInfo> LoadRightUi()
        {
            return new List<UiWidgetInfo>
            {
                new UiWidgetInfo { Name = "ChangeTabIndex", Model = 0 },
                new UiWidgetInfo { Name = "ChangePageToolShow", IsShow = true },
                new UiWidgetInfo { Name = "ChangeTableWeightShow", IsShow = ScanConfigParam.IsWeightEnable },
                new UiWidgetInfo { Name = "ChangeTableVolumeShow", IsShow = ScanConfigParam.IsVolumeEnable }
            };
        }

        public List<UiButtonInfo> LoadActionUi()
        {
            return new List<UiButtonInfo>
            {
                new UiButtonInfo
                {
                    // This is the only action button. It sends a ResetPlat request carrying this
                    // station's PlatId through NetClientUtil, then clears _binding so Scan accepts
                    // barcodes again. The green tip appears without waiting for any reply.
                    Content = "Reset",
                    Type = 4,
                    Handler = (s, e) =>
                    {
                        Dictionary<string,object> responseDictionary = new Dictionary<string, object>();
                        responseDictionary["ServiceName"] = "ResetPlat";
                        responseDictionary["platId"] = ScanConfigParam.PlatId;
                        var respstr = JsonConvert.SerializeObject(responseDictionary);
                        NetClientUtil.Instance.SendMsgToClients(respstr);
                        _binding = false;
                        ShowMsgTips("SmSuccess".GetLang(), "Green");
                    }
                }
            };
        }

        /// <summary>
        /// Each device is set up only when its flag is on. Dispose checks the same flags, so
        /// changing a flag between the two calls leaves them out of step.
        /// </summary>
        public void Prepared()
        {
            // The barcode camera is only used when manual scanning is off; the barcode camera and
            // the scale are configured before they connect, the volume camera once connected.
            if (!ScanConfigParam.IsManualScanEnable)
            {
                ServicesTool.BarcodeService.SetCameraParams(ScanUtil.GetBarcodeParams());
                ServicesTool.BarcodeService.ConnectCamera();
            }

            if (ScanConfigParam.IsWeightEnable)
            {
                ServicesTool.WeightService.SetScaleParams(ScanUtil.GetScaleParams());
                ServicesTool.WeightService.ConnectScale();
            }

            if (ScanConfigParam.IsVolumeEnable)
            {
                ServicesTool.VolumeService.ConnectCamera();
                ServicesTool.VolumeService.SetCameraParams(ScanUtil.GetVolumeParams());
            }

            if (ScanConfigParam.IsImageUpload)
            {
                ServicesTool.UploadService.Set(ScanUtil.GetFtpParams());
                ServicesTool.UploadService.Connect();
            }

            // Subscribed once per Prepared call and removed again in Dispose.
            ScanServerMsgReceiver.Instance.OnMsgReceivedEvent += OnMsgReceivedEvent;
        }

        /// <summary>
        /// Each message body is decoded as UTF-8, parsed as a JSON object and dispatched on its
        /// ServiceName. A missing name or an unlisted service is ignored. A parse or cast failure
        /// is caught and logged here rather than raised to the receiver; one example is a body that
        /// is a JSON array, which cannot cast to JObject.
        /// </summary>
        private void OnMsgReceivedEvent(object sender, EargsChannelRecv e)
        {
            try
            {
                string respToJson = Encoding.UTF8.GetString(e.Content);
                JObject jsonObject = (JObject)JsonConvert.DeserializeObject(respToJson);
                string serviceName = NetMsgUtil.GetElement("ServiceName", jsonObject);

                if (string.IsNullOrEmpty(serviceName))
                {
                    return;
                }

                switch (serviceName)
                {
                    // AckLogin is accepted but needs no action.
                    case "AckLogin":
                        break;
                    case "SortResult":
                        {
                            //分拣结果
                            var weight = NetMsgUtil.GetElement("weight", jsonObject);
                            // The reported weight is broadcast first, even when the result's
                            // barcode does not match the last scanned packet.
                            SortInfo sortInfo = new SortInfo { Weight = weight };
                            Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, sortInfo);

                            var barcode = NetMsgUtil.GetElement("barcode", jsonObject);
                            var factualSlot = NetMsgUtil.GetElement("factualSlot", jsonObject);
                            var des = NetMsgUtil.GetElement("des", jsonObject);
                            var msg = NetMsgUtil.GetElement("msg", jsonObject);

                            // A msg counts as a binding success when it contains any of these
                            // three markers. A null msg takes the error branch, which plays the
                            // error voice but shows no tip.
                            bool isBinding = msg != null && (msg.Contains("成功") || msg.Contains("SmSuccess") || msg.Contains("SmBinding"));
                            if (isBinding)
                            {
                                _binding = true;
                                VoiceUtil.PlayReceiveSuccessVoice();
                            }
                            else
                            {
                                VoiceUtil.PlayReceiveErrorVoice();
                                if (msg != null && msg.Contains("SmPlatBindingError"))
                                {
                                    ShowMsgTips("SmPlatBindingError".GetLang(), "Red");
                                }
                            }

                            // Only the most recent scan is updated, and only when its barcode
                            // equals the one in the result, so a result for an older packet leaves
                            // the list unchanged. An empty weight keeps the weight measured
                            // locally.
                            var packetInfo = ScanWorkingParam.ScannedInfos.LastOrDefault();
                            if (packetInfo != null && packetInfo.Barcode.Equals(barcode))
                            {
                                if (!string.IsNullOrEmpty(weight))
                                {
                                    packetInfo.Weight = weight;
                                }

                                if (!string.IsNullOrEmpty(des))
                                {
                                    des = $"[{des}]";
                                }
                                // For example, factualSlot "12" with des "full" gives Desc
                                // "12[full]", and an empty des leaves just "12".
                                packetInfo.Desc = factualSlot + des;
                            }
                        }
                        break;
                    case "GetWeight":
                        {
                            // GetWeight only forwards the reported weight to the display.
                            var weight = NetMsgUtil.GetElement("weight", jsonObject);
                            SortInfo sortInfo = new SortInfo { Weight = weight };
                            Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, sortInfo);
                        }
                        break;
                    case "PlatBinding":
                        {
                            string result = NetMsgUtil.GetElement("result", jsonObject);
                            if (string.IsNullOrEmpty(result))
                            {
                                return;
                            }

                            // Only the exact, case-sensitive string "true" counts; any other
                            // result does nothing.
                            if (result.Equals("true"))
                            {
                                // A confirmed binding clears _binding, which lets Scan send again.
                                _binding = false;
                                VoiceUtil.PlayReceiveSuccessVoice();
                                string msg = "SmBindingSuccessful".GetLang();
                                Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, new SortInfo { Msg = msg });
                                ShowMsgTips(msg, "Green");
                            }
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("OnMsgReceivedEvent", $"解析Json数据出错：{exception.Message}");
            }
        }

        /// <summary>
        /// Shows a timed reminder dialog on the UI thread. The dialog result is requested but not
        /// awaited, so callers return while it is still open.
        /// </summary>
        private void ShowMsgTips(string content, string background)
        {
            Execute.OnUiThread(() =>
            {
                var dialogLoading = new DialogLoading(content,
                    () => { ScanWorkingParam.IsBroking = false; },
                    ScanConfigParam.RemindShowTimes,
                    ScanConfigParam.RemindCloseBtnShow,
                    ScanConfigParam.RemindLoadingShow,
                    ScanConfigParam.RemindCloseAnywhere);

                dialogLoading.SetColor(background.GetBrushFromColor(), ScanConfigParam.RemindContentColor.GetBrushFromColor());
                dialogLoading.SetSize(ScanConfigParam.RemindSize);
                // While the dialog is shown, IsBroking takes the value of RemindBrokeExecute, and
                // the callback given to DialogLoading sets it back to false.
                ScanWorkingParam.IsBroking = ScanConfigParam.RemindBrokeExecute;
                HandyControl.Controls.Dialog.Show(dialogLoading, "MainWindow").GetResultAsync<bool>();
            }, false);
        }
        /// <summary>
        /// Builds a PacketInfo from the typed barcode in manual mode, or from the barcode camera
        /// otherwise. The packet then passes a chain of gates before it is weighed, measured and
        /// sent. Any gate that fails returns without sending or counting a record.
        /// </summary>
        public void Scan(string barcode)
        {
            PacketInfo packetInfo;
            if (ScanConfigParam.IsManualScanEnable)
            {
                if (string.IsNullOrEmpty(barcode))
                {
                    return;
                }

                packetInfo = new PacketInfo { Barcode = barcode };
                packetInfo.BarcodeList.Add(barcode);
                packetInfo.ReceiveTime = DateTime.Now;
            }
            else
            {
                // A camera status of 0 ends the scan at once, before any packet is read.
                if (ServicesTool.BarcodeService.GetStatus() == 0)
                {
                    return;
                }

                packetInfo = ServicesTool.BarcodeService.ScanPacket();
                if (packetInfo == null)
                {
                    return;
                }
                // A camera packet can hold several codes. Joining them with commas makes the
                // length check and the logs see the whole list as one string.
                barcode = string.Join(",", packetInfo.BarcodeList);
            }

            // When SplitBarcode yields a uuid, the remaining codes replace the packet's list and
            // the first code becomes its Barcode. For example, codes "A1,B2" give Barcode "A1" and
            // a two-item list.
            var (uuid, codes) = StrUtil.SplitBarcode(barcode);
            if (!string.IsNullOrEmpty(uuid))
            {
                packetInfo.Uuid = uuid;
                var barArr = codes.Split(",");
                packetInfo.Barcode = barArr[0];
                packetInfo.BarcodeList = new List<string>(barArr);
                barcode = codes;
            }

            // A scale or volume camera with status 0 blocks the scan, and the scale is checked
            // first. A restart prompt is shown and the calling thread sleeps for three seconds, so
            // scans arriving while the device is down are slowed as well as dropped.
            if (ScanConfigParam.IsWeightEnable && ServicesTool.WeightService.GetStatus() == 0)
            {
                Broadcast.PushBroadcast(
                    BroadcastTool.UpdateMsgInfoEvent,
                    new SortInfo { Msg = "请重启程序以初始化称重模块" });
                Thread.Sleep(3000);
            }
            else if (ScanConfigParam.IsVolumeEnable && ServicesTool.VolumeService.GetStatus() == 0)
            {
                Broadcast.PushBroadcast(
                    BroadcastTool.UpdateMsgInfoEvent,
                    new SortInfo { Msg = "请重启程序以初始化体积模块" });
                Thread.Sleep(3000);
            }
            else
            {
                string type = ScanConfigParam.IsManualScanEnable ? "scanner" : "camera";
                // Codes shorter than 8 characters are dropped. A 7-character code fails here,
                // while a camera list such as "A1,B2345" passes on its joined length.
                if (string.IsNullOrEmpty(barcode) || barcode.Length < 8)
                {
                    Logger.LogDebug("Scan", "Barcode is null");
                    return;
                }

                // A false from CheckBarcodeIsRequested stops the scan before the timing gates are
                // consulted.
                if (!ScanUtil.CheckBarcodeIsRequested(packetInfo.BarcodeList))
                {
                    return;
                }

                // A gap under 500 ms since LastRequestTime drops the scan. A gap over 1500 ms
                // treats a pending IsRequestStatus as stale and clears it. For example, 300 ms
                // returns; 1000 ms keeps IsRequestStatus and returns if it is true; 2000 ms clears
                // it and goes on.
                var now = DateTime.Now;
                TimeSpan ts = now - ScanWorkingParam.LastRequestTime;
                if (ts.TotalMilliseconds < 500)
                {
                    Logger.LogDebug("Scan", "TotalMilliseconds<500");
                    return;
                }

                if (ts.TotalMilliseconds > 1500)
                {
                    ScanWorkingParam.IsRequestStatus = false;
                }

                if (ScanWorkingParam.IsRequestStatus)
                {
                    return;
                }

                // The red tip and broadcast repeat on every scan that reaches this point while
                // _binding is true.
                if (_binding)
                {
                    string content = "ScanningDisabled".GetLang();
                    Broadcast.PushBroadcast(
                        BroadcastTool.UpdateMsgInfoEvent,
                        new SortInfo { Msg = content });
                    ShowMsgTips(content, "Red");
                    return;
                }

                if (ScanConfigParam.IsWeightEnable)
                {
                    var time = DateTime.Now;
                    Logger.LogDebug("Scan", $"[{barcode}] 准备获取重量");
                    // GetWeight fills packetInfo.Weight and reports each problem through the
                    // callback, which logs and displays it; code 3 also plays the error voice. A
                    // false result ends the scan without sending.
                    bool hasWeight = ScanUtil.GetWeight(packetInfo, (i, s) =>
                    {
                        Logger.LogError("Scan", $"[{barcode}] {s}");
                        Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, new SortInfo { Msg = s });
                        if (i == 3)
                        {
                            VoiceUtil.PlayReceiveErrorVoice();
                        }
                    });

                    if (!hasWeight)
                    {
                        return;
                    }
                    var subTimeWeight = DateTime.Now - time;
                    Logger.LogDebug("Scan", $"[{barcode}] 称重完成： {packetInfo.Weight}, 耗时： {subTimeWeight.TotalMilliseconds:F0}ms");
                    Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, new SortInfo { Msg = "重量就绪！耗时： " + subTimeWeight.TotalMilliseconds.ToString("F0") + "ms" });
                }

                // This runs whether or not volume measuring is enabled, so a packet sent without
                // measuring still passes through it.
                ScanUtil.DoVolumeDefaultValue(packetInfo);

                //是否获取图片体积
                if (ScanConfigParam.IsVolumeEnable)
                {
                    // The VolumeDelayTime sleep blocks this thread before measuring. The elapsed
                    // time logged below leaves out the sleep, because timeVolume is taken after
                    // it.
                    Thread.Sleep(ScanConfigParam.VolumeDelayTime);
                    var timeVolume = DateTime.Now;
                    Logger.LogDebug("Scan", $"[{barcode}] 准备获取体积");
                    bool hasVolume = ScanUtil.GetVolume(packetInfo, (i, s) =>
                    {
                        Logger.LogError("Scan", $"[{barcode}] {s}");
                        Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, new SortInfo { Msg = s });
                        if (i == 3)
                        {
                            VoiceUtil.PlayReceiveErrorVoice();
                        }
                    });

                    if (!hasVolume)
                        return;
                    var subTimeVolume = DateTime.Now - timeVolume;
                    Logger.LogDebug("Scan", $"[{barcode}] 体积就绪： {packetInfo.Volume}, 耗时： {subTimeVolume.TotalMilliseconds:F0}ms");
                    Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, new SortInfo { Msg = "体积就绪! 耗时： " + subTimeVolume.TotalMilliseconds.ToString("F0") + "ms" });
                }

                Logger.LogDebug("Scan", $"[{barcode}] 准备发送请求");
                // The source type reflects the mode chosen above, scanner for manual entry and
                // camera otherwise. Only after sending is the record count raised by one and the
                // packet summary displayed.
                ScanUtil.SendMessage(packetInfo, type, 1);

                //叠加记录数
                Broadcast.PushBroadcast(BroadcastTool.UpdateRecordEvent, 1);

                Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, ScanUtil.CreateSortInfo(packetInfo));
                Logger.LogInfo("Scan", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}发送条码  {barcode} 重量：{packetInfo.Weight} 体积：{packetInfo.Volume}");
            }
        }


        /// <summary>
        /// Releases the devices by the same flags Prepared used to connect them. The final line
        /// removes one subscription of the message handler.
        /// </summary>
        public void Dispose()
        {
            if (!ScanConfigParam.IsManualScanEnable)
            {
                ServicesTool.BarcodeService.DisconnectCamera();
            }

            if (ScanConfigParam.IsWeightEnable)
            {
                ServicesTool.WeightService.DisconnectScale();
            }

            if (ScanConfigParam.IsVolumeEnable)
            {
                ServicesTool.VolumeService.DisconnectCamera();
            }

            if (ScanConfigParam.IsImageUpload)
            {
                ServicesTool.UploadService.Disconnect();
            }

            ScanServerMsgReceiver.Instance.OnMsgReceivedEvent -= OnMsgReceivedEvent;
        }
    }
}
