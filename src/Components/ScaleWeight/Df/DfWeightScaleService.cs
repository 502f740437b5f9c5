/*
 * Owns the serial client for the scale. Setting stores the port options, and Connect replaces any
 * existing client with a newly started one and subscribes to its messages. Each non-empty message
 * is forwarded unchanged through OnScaleCallBackEvent. Disconnect closes the client and
 * unsubscribes, and IsConnected asks the client directly. Setting must run before Connect, which
 * refuses an empty port name.
 */
using TorviTro.Net.Serial;
using System;
using TorviTroCommon.Common;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.Components.ScaleWeight.Df
{
    public class DfWeightScaleService
    {
        /// <summary>
        /// Null until the first Connect, and kept after Disconnect, so IsConnected then asks the
        /// closed client.
        /// </summary>
        private SerialClient _client;
        private string _portName;
        private int _baudRate;
        private int _dataBit;
        private bool _autoConnect;
        private string _end;

        public event EventHandler<SerialMsgEventArgs> OnScaleCallBackEvent;

        public void Setting(string portName, int baudRate, int dataBit, bool autoConnect, string end)
        {
            this._portName = portName;
            this._baudRate = baudRate;
            this._dataBit = dataBit;
            this._autoConnect = autoConnect;
            this._end = end;
        }

        /// <summary>
        /// Any exception from creating or starting the client is logged and reported as false.
        /// </summary>
        public bool Connect()
        {
            if (string.IsNullOrEmpty(_portName))
            {
                return false;
            }

            try
            {
                // Each connect creates a new client, after closing the one before.
                Disconnect();
                _client = new SerialClient(_portName, _baudRate, _dataBit, _autoConnect, _end);
                _client.Start();
                _client.OnMsgReceivedEvent += ClientOnOnMsgReceivedEvent;
                Logger.LogInfo("Connect", "Connect to weight scale successfully");
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError("Connect", "Connect to weight scale error: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true when there is no client. If Close throws, the error is logged, false is
        /// returned and the handler stays attached.
        /// </summary>
        public bool Disconnect()
        {
            if (_client == null)
            {
                return true;
            }

            try
            {
                _client.Close();
                _client.OnMsgReceivedEvent -= ClientOnOnMsgReceivedEvent;
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError("Disconnect", "Disconnect from weight scale error: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Empty messages stop here, so subscribers only ever receive text.
        /// </summary>
        private void ClientOnOnMsgReceivedEvent(object sender, SerialMsgEventArgs e)
        {
            string msg = e.Msg;
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }
            OnScaleCallBackEvent?.TriggerEvent(this, e);
        }

        public bool IsConnected()
        {
            if (_client == null)
            {
                return false;
            }

            return _client.IsConnect();
        }
    }
}
