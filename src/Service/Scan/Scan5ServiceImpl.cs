/*
 * Runs scan mode 5, which captures nothing locally: Scan is empty, and records come only from the
 * server. Prepared connects the image uploader when enabled and subscribes to server messages.
 * Every SortResult message then becomes a new record added to the scanned list, followed by a
 * record-update event. Dispose removes the subscription and disconnects the uploader.
 */
using System;
using System.Collections.Generic;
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
    public class Scan5ServiceImpl : IScanService
    {
        /// <summary>
        /// Unlike mode 4, the params panel and GridWvInfo are hidden here as well as the action
        /// panel.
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
                new UiWidgetInfo {Name = "GridWvInfo", IsShow = false, IsEnable = true, Model = 0},
                new UiWidgetInfo {Name = "SlotInfo", IsShow = true, IsEnable = true, Model = 0}
            };
        }

        public List<UiWidgetInfo> LoadRightUi()
        {
            // ChangeTabIndex uses Model 1 here, where mode 4 uses 0.
            return new List<UiWidgetInfo>
            {
                new UiWidgetInfo {Name = "ChangeTabIndex", Model = 1},
                new UiWidgetInfo {Name = "ChangePageToolShow", IsShow = true},
                new UiWidgetInfo {Name = "ChangeTableWeightShow", IsShow = ScanConfigParam.IsWeightEnable},
                new UiWidgetInfo {Name = "ChangeTableVolumeShow", IsShow = ScanConfigParam.IsVolumeEnable}
            };
        }

        public List<UiButtonInfo> LoadActionUi()
        {
            // Mode 5 has no action buttons, so callers receive null.
            return null;
        }

        /**
        * 扫描枪扫码处理
        */
        public void Prepared()
        {
            //上传图片方式
            if (ScanConfigParam.IsImageUpload)
            {
                ServicesTool.UploadService.Set(ScanUtil.GetFtpParams());
                ServicesTool.UploadService.Connect();
            }

            //监听Tcp服务端发来的消息
            ScanServerMsgReceiver.Instance.OnMsgReceivedEvent += OnMsgReceivedEvent;
        }

        /// <summary>
        /// 服务器消息通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMsgReceivedEvent(object sender, EargsChannelRecv e)
        {
            try
            {
                // A payload that is not valid JSON, or is not a JSON object, throws into the
                // catch, where it is logged and dropped.
                var jsonStr = System.Text.Encoding.UTF8.GetString(e.Content);
                var jObject = (JObject)JsonConvert.DeserializeObject(jsonStr);
                var action = NetMsgUtil.GetElement("ServiceName", jObject);
                if (string.IsNullOrEmpty(action)) return;

                // Only SortResult is handled; every other ServiceName is ignored.
                switch (action)
                {
                    case "SortResult":
                    {
                        var bc = NetMsgUtil.GetElement("barcode", jObject);
                        var slot = NetMsgUtil.GetElement("factualSlot", jObject);
                        var des = NetMsgUtil.GetElement("des", jObject);
                        var msg = NetMsgUtil.GetElement("msg", jObject);
                        var errorCode = NetMsgUtil.GetElement("errorCode", jObject);
                        var weight = NetMsgUtil.GetElement("weight", jObject);
                        // Success is decided by errorCode alone: only the exact string "0" plays
                        // the success voice, and a missing or other code plays the error voice.
                        if ("0".Equals(errorCode))
                            VoiceUtil.PlayReceiveSuccessVoice();
                        else
                            VoiceUtil.PlayReceiveErrorVoice();

                        //5号手动获取称重结果
                        var packetInfo = new PacketInfo() { Barcode = bc, Weight = weight, ReceiveTime = DateTime.Now };
                        if (!string.IsNullOrEmpty(des))
                        {
                            des = "[" + des + "]";
                        }
                        packetInfo.Desc = slot + des;
                        // Every result is appended as a new record, even a repeat of the same
                        // barcode, and the server's weight is stored as sent, even when empty. For
                        // example, slot "3" and des "X" give Desc "3[X]".
                        ScanWorkingParam.ScannedInfos.Add(packetInfo);
                        // Pushed once for each result so the record table refreshes after the add.
                        Broadcast.PushBroadcast(BroadcastTool.UpdateRecordEvent, 1);

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("OnMsgReceivedEvent", "解析Json数据出错：" + ex.Message);
            }
        }

        /// <summary>
        /// 5号程序不在本地采集
        /// </summary>
        /// <param name="barcode"></param>
        public void Scan(string barcode = "")
        {
        }

        public void Dispose()
        {
            // Only the uploader is connected in Prepared, so it is the only device released here.
            if (ScanConfigParam.IsImageUpload) ServicesTool.UploadService.Disconnect();
            // Removing this handler stops further results from being added to the scanned list.
            ScanServerMsgReceiver.Instance.OnMsgReceivedEvent -= OnMsgReceivedEvent;
        }
    }
}
