/*
 * Decodes JSON commands arriving from the server on a TCP channel and turns them into application
 * state changes and broadcasts. A single shared receiver is created on first access.
 * JsonClientHandler parses each message, routes it by its ServiceName to the login or sort-result
 * handler, and then passes the raw event on to any OnMsgReceivedEvent subscribers. The handlers
 * write into the static ScanWorkingParam fields and push events through Broadcast. Any failure
 * while parsing or handling is logged and stops processing of that message.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorviTro.Net.Tcp;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Service.Common;
using TorviTroCommon.Common;
using TorviTroCommon.Common.Log;
using TorviTroCommon.Common.Utils;
using TorviTroNet.Services.NetClient.Eargs;

namespace TorviTro.Scan.Common.Message
{
    /// <summary>
    /// Server 指令解析
    /// </summary>
    public class ScanServerMsgReceiver
    {

        private static ScanServerMsgReceiver _instance;

        /// <summary>
        /// The instance is created on first read of this property and reused after that.
        /// </summary>
        public static ScanServerMsgReceiver Instance => _instance ?? (_instance = new ScanServerMsgReceiver());
        
        /// <summary>
        /// Raised with the original channel event after a message with a non-empty ServiceName has
        /// been handled, including names that match no case.
        /// </summary>
        public event EventHandler<EargsChannelRecv> OnMsgReceivedEvent;

        /// <summary>
        /// 客户端 处理 Server 指令 - Json格式
        /// Server发送json数据格式指令，Client解析相应的Json数据
        /// </summary>
        public void JsonClientHandler(object sender, EargsChannelRecv e)
        {
            try
            {
                string jsonStr = Encoding.UTF8.GetString(e.Content);
                Logger.LogInfo("JsonClientHandler", "Received msg: " + jsonStr);
                // The cast throws if the payload is valid JSON but not an object, such as an
                // array; the catch below logs it.
                var jsonObj = (JObject) JsonConvert.DeserializeObject(jsonStr);
                string serviceName = NetMsgUtil.GetElement("ServiceName", jsonObj);
                // A message without a service name is dropped here, before OnMsgReceivedEvent is
                // raised.
                if (string.IsNullOrEmpty(serviceName))
                {
                    return;
                }

                switch (serviceName)
                {
                    case "AckLogin":
                        HandleLoginEvent(jsonObj);
                        break;
                    case "SortResult":
                        HandleResultEvent(jsonObj);
                        break;
                }
                
                //列表刷新显示回调
                if (OnMsgReceivedEvent != null)
                {
                    EventHandlerTrigger.TriggerEvent(OnMsgReceivedEvent, this, e);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from the handlers also land here, so the receive event is skipped for
                // that message.
                Logger.LogError("JsonClientHandler", "解析Json数据出错：" + ex.Message);
            }
        }

        private void HandleResultEvent(JObject jsonObj)
        {
            // Any sort result, with or without a barcode, ends the pending-request state.
            ScanWorkingParam.IsRequestStatus = false;
            string barcode = NetMsgUtil.GetElement("barcode", jsonObj);
            string factualSlot = NetMsgUtil.GetElement("factualSlot", jsonObj);
            string msg = NetMsgUtil.GetElement("msg", jsonObj);
            string des = NetMsgUtil.GetElement("des", jsonObj);

            if (!string.IsNullOrEmpty(barcode))
            {
                ScanWorkingParam.LastResponseBarcode = barcode;
                // The counter grows once per result that carries a barcode.
                ScanWorkingParam.SortCount++;
            }

            if (string.IsNullOrEmpty(msg))
            {
                msg = null;
            }
            else
            {
                // A message starting with "Sm" is treated as a language key; if no translation is
                // found, the raw key is kept and no tip is shown.
                if (msg.StartsWith("Sm"))
                {
                    string langMsg = Language.Extension.LangUtil.GetLang(msg);
                    if (!string.IsNullOrEmpty(langMsg))
                    {
                        msg = langMsg;
                        TipUtil.CreateTip(msg, 2);
                    }
                }
            }

            // Turns the null set above into an empty string, so subscribers always receive a
            // non-null Msg.
            msg ??= "";

            if (!string.IsNullOrEmpty(des))
            {
                // For example, factualSlot "12" and des "full" become "12[full]" in FactualSlot.
                des = "[" + des + "]";
            }

            //发送工控机分拣结果信息
            Broadcast.PushBroadcast(BroadcastTool.UpdateSortInfoEvent, new SortInfo
            {
                Barcode = "",
                Msg = msg,
                FactualSlot = factualSlot + des
            });
        }

        private void HandleLoginEvent(JObject jsonObj)
        {
            bool status = false;
            string res = NetMsgUtil.GetElement("Result", jsonObj);
            // The test is a case-sensitive substring match, so "login success" also counts.
            if (!string.IsNullOrEmpty(res) && res.Contains("success"))
            {
                string workerName = NetMsgUtil.GetElement("userName", jsonObj);
                if (!string.IsNullOrEmpty(workerName))
                {
                    // An empty userName keeps the previously stored worker name.
                    ScanWorkingParam.WorkerName = workerName;
                }

                status = true;
            }

            // The broadcast is sent whether login succeeded or failed, with the result as a bool.
            Broadcast.PushBroadcast(BroadcastTool.LoginEvent, status);
        }
    }
}
