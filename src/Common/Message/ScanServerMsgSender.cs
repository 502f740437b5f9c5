/*
 * Builds JSON requests from dictionaries and passes each to
 * NetClientUtil.Instance.SendMsgToClients. The requests are a login, a logout, and a
 * scanned-parcel request that carries a PacketInfo's barcode, sizes and weight together with
 * values from ScanConfigParam and ScanWorkingParam. Every method catches any exception, logs its
 * message with Logger.LogError under the method name, and returns nothing, so callers get no sign
 * of failure. Each request reads ScanConfigParam.PlatId, which runs that property's sync check.
 */
using Newtonsoft.Json;
using TorviTro.Net.Tcp;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTroCommon.Common.Log;
using System;
using System.Collections.Generic;

namespace TorviTro.Scan.Common.Message
{
    public class ScanServerMsgSender
    {
        /// <summary>
        /// 发送登录请求
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="password">密码</param>
        public static void SendLoginRequest(string username, string password)
        {
            try
            {
                Dictionary<string, object> map = new Dictionary<string, object>
                {
                    { "ServiceName", "Login" },
                    { "UserName", username },
                    { "PassWord", password },
                    { "platID", ScanConfigParam.PlatId }
                };
                String loginMsg = JsonConvert.SerializeObject(map);
                // The serialized string is handed over as is; no delimiter or length prefix is
                // added here.
                NetClientUtil.Instance.SendMsgToClients(loginMsg);
            }
            catch (Exception e)
            {
                // Only e.Message is logged, not the stack trace.
                Logger.LogError("SendLoginRequest", "Catch an exception: " + e.Message);
            }
        }

        //发送登出请求
        public static void SendLogoutRequest(string username)
        {
            try
            {
                Dictionary<string, object> map = new Dictionary<string, object>
                {
                    { "ServiceName", "Logout" },
                    { "UserName", username },
                    { "platID", ScanConfigParam.PlatId }
                };
                String logoutMsg = JsonConvert.SerializeObject(map);
                NetClientUtil.Instance.SendMsgToClients(logoutMsg);
            }
            catch (Exception e)
            {
                Logger.LogError("SendLogoutRequest", "Catch an exception: " + e.Message);
            }
        }

        /// <summary>
        /// 发送条码请求
        /// </summary>
        /// <param name="packetInfo">数据包</param>
        /// <param name="scanDevice">扫描设备</param>
        /// <param name="limit">扫描限制</param>
        public static void SendBarcodeRequest(PacketInfo packetInfo, string scanDevice, int limit)
        {
            // A null packetInfo throws NullReferenceException at packetInfo.Barcode, which the
            // catch below logs.
            try
            {
                // The PacketInfo size and weight fields are strings, so they go out as JSON
                // strings such as "0" when unset. normalParcel becomes "1" or "0", limit is sent
                // as text such as "3", and repeatValid stays a JSON boolean.
                Dictionary<string, object> map = new Dictionary<string, object>
                {
                    { "ServiceName", "PlatScanned" },
                    { "platId", ScanConfigParam.PlatId },
                    { "barcode", packetInfo.Barcode },
                    { "weight", packetInfo.Weight },
                    { "length", packetInfo.Length },
                    { "width", packetInfo.Width },
                    { "height", packetInfo.Height },
                    { "volume", packetInfo.Volume },
                    { "workerNumber", ScanWorkingParam.WorkerNumber},
                    { "uuid", packetInfo.Uuid},
                    { "scanDevice", scanDevice},
                    { "normalParcel", ScanWorkingParam.IsNormalParcelEnable?"1":"0"},
                    { "limit", limit.ToString()},
                    { "repeatValid", ScanConfigParam.IsRepeatValid}
                };
                String barcodeMsg = JsonConvert.SerializeObject(map);
                NetClientUtil.Instance.SendMsgToClients(barcodeMsg);
            }
            catch (Exception e)
            {
                // A failed send leaves no trace in ScanWorkingParam, so the caller cannot retry
                // from state kept here.
                Logger.LogError("SendBarcodeRequest", "Catch an exception: " + e.Message);
            }
        }

    }
}
