/*
 * Connects the station's devices for scan model 1, sends each scanned parcel, and writes the
 * server's SortResult back into the newest record. Prepared connects devices and subscribes to
 * server messages, and it must run before Scan. Scan runs each parcel through a chain of
 * early-return filters before it sends. Dispose undoes Prepared by reading the same settings
 * flags, so those flags must keep their values between the two calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorviTro.Net.Tcp;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Common.Message;
using TorviTro.Scan.Common.Utils;
using TorviTro.Scan.Service.Common;
using TorviTroCommon.Common.Log;
using TorviTroCommon.Common.Utils;
using TorviTroNet.Services.NetClient.Eargs;

namespace TorviTro.Scan.Service.Scan
{
    /// <summary>
    /// Scan model 1 service: barcode only. The parcel is sent as soon as its barcode passes the
    /// filters, and the server's SortResult fills the slot of the newest record. Model 2 adds the
    /// scale through IsWeighing.
    /// </summary>
    public class Scan1ServiceImpl : IScanService
    {
        /// <summary>
        /// 是否称重(2号程序)
        /// </summary>
        protected virtual bool IsWeighing => false;

        /// <summary>
        /// GridWvInfo follows IsWeighing, so the live weight grid appears only in the weighing
        /// subclass; ExdActionInfo and ExdParamsInfo stay hidden in both models.
        /// </summary>
        public List<UiWidgetInfo> LoadLeftUi()
        {
            return new List<UiWidgetInfo>
            {
                new UiWidgetInfo {Name = "ExdProductionInfo", IsShow = true, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "ExdOperateInfo", IsShow = true, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "ExdActionInfo", IsShow = false, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "ExdParamsInfo", IsShow = false, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "ExdMessageTip", IsShow = true, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "GridWvInfo", IsShow = IsWeighing, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "SlotInfo", IsShow = true, IsEnable = true, Model = 0}
            };
        }

        /// <summary>
        /// The weight column follows IsWeighing, while the volume column stays hidden in both
        /// models.
        /// </summary>
        public List<UiWidgetInfo> LoadRightUi()
        {
            return new List<UiWidgetInfo>
            {
                new UiWidgetInfo {Name = "ChangeTabIndex", Model = 0},
                new UiWidgetInfo {Name = "ChangePageToolShow", IsShow = true},
                new UiWidgetInfo {Name = "ChangeTableWeightShow", IsShow = IsWeighing},
                new UiWidgetInfo {Name = "ChangeTableVolumeShow", IsShow = false}
            };
        }

        /// <summary>
        /// Returns null, not an empty list, so a caller that loops over the result must check for
        /// null first.
        /// </summary>
        public List<UiButtonInfo> LoadActionUi()
        {
            return null;
        }

        public void Prepared()
        {
            // In manual mode the camera is not set up here, and Scan reads its barcode argument
            // instead.
            if (!ScanConfigParam.IsManualScanEnable)
            {
                ServicesTool.BarcodeService.SetCameraParams(ScanUtil.GetBarcodeParams());
                ServicesTool.BarcodeService.ConnectCamera();
            }

            if (IsWeighing)
            {
                ServicesTool.WeightService.SetScaleParams(ScanUtil.GetScaleParams());
                ServicesTool.WeightService.ConnectScale();
            }

            //上传图片方式
            if (ScanConfigParam.IsImageUpload)
            {
                // The upload link opens only when pictures are uploaded, and Dispose closes it
                // under the same flag.
                ServicesTool.UploadService.Set(ScanUtil.GetFtpParams());
                ServicesTool.UploadService.Connect();
            }

            //监听Tcp服务端发来的消息
            ScanServerMsgReceiver.Instance.OnMsgReceivedEvent += OnMsgReceivedEvent;
        }

        /// <summary>
        /// 服务器消息通知: a SortResult plays the success or error voice by its msg and writes
        /// slot[des] and the weight into the newest record when its barcode matches.
        /// </summary>
        private void OnMsgReceivedEvent(object sender, EargsChannelRecv e)
        {
            // Any failure below is logged and dropped here instead of reaching the receiver; this
            // includes a message that is not a JSON object, where the cast throws.
            try
            {
                var jObject = (JObject)JsonConvert.DeserializeObject(System.Text.Encoding.UTF8.GetString(e.Content));
                // Only SortResult messages are handled, and any other service name returns without
                // a log.
                if (NetMsgUtil.GetElement("ServiceName", jObject) != "SortResult") return;

                var weight = NetMsgUtil.GetElement("weight", jObject);
                var bc = NetMsgUtil.GetElement("barcode", jObject);
                var slot = NetMsgUtil.GetElement("factualSlot", jObject);
                var des = NetMsgUtil.GetElement("des", jObject);
                var msg = NetMsgUtil.GetElement("msg", jObject);
                // A null msg, or one with neither marker, plays the error voice; for example, msg
                // "SmSuccess" plays the success voice.
                if (msg != null && (msg.Contains("成功") || msg.Contains("SmSuccess")))
                    VoiceUtil.PlayReceiveSuccessVoice();
                else
                    VoiceUtil.PlayReceiveErrorVoice();

                // Only the newest record is checked: if parcel A's result arrives after parcel B
                // was scanned, the barcodes differ and A's slot and weight are written nowhere.
                var lastInfo = ScanWorkingParam.ScannedInfos.LastOrDefault();
                if (lastInfo != null && lastInfo.Barcode.Equals(bc))
                {
                    if (!string.IsNullOrEmpty(weight))
                    {
                        lastInfo.Weight = weight;
                    }

                    // For example, factualSlot "7" with des "A" gives "7[A]", and an empty des
                    // gives just "7".
                    lastInfo.Desc = slot + (string.IsNullOrEmpty(des) ? "" : "[" + des + "]");
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("OnMsgReceivedEvent", "解析Json数据出错：" + ex.Message);
            }
        }

        /// <summary>
        /// The barcode argument is used only in manual mode; in camera mode the packet's codes
        /// replace it, and each filter below ends the call without sending.
        /// </summary>
        public void Scan(string barcode = "")
        {
            PacketInfo packetInfo;
            if (ScanConfigParam.IsManualScanEnable)
            {
                if (string.IsNullOrEmpty(barcode))
                {
                    return;
                }

                packetInfo = ScanUtil.CreatePacketInfo(barcode);
            }
            else
            {
                if (ServicesTool.BarcodeService.GetStatus() == 0)
                {
                    return;
                }

                packetInfo = ServicesTool.BarcodeService.ScanPacket();
                if (packetInfo == null) return;
                // For example, BarcodeList ["AB123456", "CD789012"] gives "AB123456,CD789012", and
                // the filters below test that as one string.
                barcode = string.Join(",", packetInfo.BarcodeList);
            }

            // A camera marker "ID…ID" becomes the uuid, and the remaining codes the barcode.
            var (uuid, codes) = StrUtil.SplitBarcode(barcode);
            if (!string.IsNullOrEmpty(uuid))
            {
                // Both the list and the string are replaced, so the length check and the request
                // check below see the codes without the marker.
                packetInfo.Uuid = uuid;
                packetInfo.BarcodeList = new List<string>(codes.Split(","));
                barcode = codes;
            }

            if (IsWeighing && ServicesTool.WeightService.GetStatus() == 0)
            {
                // The 3 s sleep blocks the calling thread before the call returns without sending.
                Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, new SortInfo {Msg = "请重启程序以初始化称重模块"});
                Thread.Sleep(3000);
                return;
            }

            //过滤无效数据
            if (string.IsNullOrEmpty(barcode) || barcode.Length < 8)
            {
                return;
            }

            if (!ScanUtil.CheckBarcodeIsRequested(packetInfo.BarcodeList))
            {
                return;
            }

            // Neither time nor flag is written in this method. Under 500 ms the scan is dropped,
            // over 1500 ms a pending flag is cleared, and in between a set flag still blocks. For
            // example, 300 ms drops, 900 ms with the flag set drops, and 2000 ms goes on.
            var interval = DateTime.Now - ScanWorkingParam.LastRequestTime;
            if (interval.TotalMilliseconds < 500)
            {
                Logger.LogDebug(nameof(Scan), "TotalMilliseconds<500");
                return;
            }

            if (interval.TotalMilliseconds > 1500) //超时
            {
                ScanWorkingParam.IsRequestStatus = false;
            }

            if (ScanWorkingParam.IsRequestStatus)
            {
                return;
            }

            // GetWeight passes the callback a code and a text for each report; the text is logged
            // and shown, code 3 also plays the error voice, and a false result sends nothing.
            if (IsWeighing && !ScanUtil.GetWeight(packetInfo, (i, s) =>
                {
                    Logger.LogError(nameof(Scan), $"[{barcode}] {s}");
                    Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, new SortInfo {Msg = s});
                    if (i == 3)
                    {
                        VoiceUtil.PlayReceiveErrorVoice();
                    }
                }))
            {
                return;
            }

            // Barcode is set only after every filter has passed, to the string without any uuid
            // marker.
            packetInfo.Barcode = barcode;
            // The source is tagged "scanner" for manual entry and "camera" otherwise; the 1000 is
            // passed on as given.
            ScanUtil.SendMessage(packetInfo, ScanConfigParam.IsManualScanEnable ? "scanner" : "camera", 1000);

            Broadcast.PushBroadcast(BroadcastTool.UpdateRecordEvent, 1);
            Broadcast.PushBroadcast(BroadcastTool.UpdateMsgInfoEvent, ScanUtil.CreateSortInfo(packetInfo));
            Logger.LogInfo(nameof(Scan), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}发送条码  {barcode} 重量：{packetInfo.Weight}");
        }

        public void Dispose()
        {
            // Each release runs under the same flag as its connect in Prepared.
            if (!ScanConfigParam.IsManualScanEnable) ServicesTool.BarcodeService.DisconnectCamera();
            if (IsWeighing) ServicesTool.WeightService.DisconnectScale();
            if (ScanConfigParam.IsImageUpload) ServicesTool.UploadService.Disconnect();
            ScanServerMsgReceiver.Instance.OnMsgReceivedEvent -= OnMsgReceivedEvent;
        }
    }
}
