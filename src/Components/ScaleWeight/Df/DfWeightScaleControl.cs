/*
 * Turns raw text lines from a serial scale into a stable weight reading. Set reads port settings
 * and stability tuning from a parameter dictionary and passes the port settings to
 * DfWeightScaleService. Connect opens the port and subscribes to its message event. Each message
 * is cleaned into a number string, kept as the live Watch value, and pushed through a sliding
 * window. Once the window is full and its spread is within the threshold, the reading is stored as
 * the stable packet that Scan polls for. A status field moves between Invalid, DisConnect, Waiting
 * and Scanning as calls and messages arrive.
 */
using TorviTro.Net.Serial;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Utils;
using TorviTro.Scan.Service.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.Components.ScaleWeight.Df
{
    public class DfWeightScaleControl : IWeightScaleControl
    {
        private readonly DfWeightScaleService _service = new DfWeightScaleService();
        /// <summary>
        /// Status starts as Invalid, so Connect fails until Set has received complete port settings
        /// and moved the status to DisConnect.
        /// </summary>
        private int _status = (int)DeviceStatusEnum.Invalid;
        /// <summary>
        /// Holds the latest stable reading. The message callback writes it, it is cleared when the
        /// scale empties or readings drift, and Scan's poll loop reads it.
        /// </summary>
        private PacketInfo _info = null;
        private readonly object _lock = new object();
        /// <summary>
        /// Window of the most recent readings, trimmed to _stabilityCount entries. The 100 is only
        /// the initial capacity.
        /// </summary>
        private readonly Queue<double> _weightQueue = new Queue<double>(100);
        /// <summary>
        /// Number of readings the window must hold before it can be judged stable.
        /// </summary>
        private int _stabilityCount = 10;
        /// <summary>
        /// Used for two checks. A reading below it means an empty scale, and the window's max minus
        /// min must not exceed it. With 0.005, readings from 1.230 to 1.234 (spread 0.004) pass.
        /// </summary>
        private double _threshold = 0.005;
        private bool _reverse = false;
        /// <summary>
        /// Scan's poll limit in 100 ms steps. With 30, the loop sleeps up to 31 times, about 3.1
        /// seconds.
        /// </summary>
        private int _waitTime = 30;
        /// <summary>
        /// Last cleaned reading, stable or not, as returned by Watch.
        /// </summary>
        private string _watchValue = null;
        /// <summary>
        /// Reset to true whenever the reading is unsettled, so the "stabled" debug line is logged
        /// once per stable run.
        /// </summary>
        private bool _playVoice = true;
        /// <summary>
        /// Refreshed on every message. Scan and Watch treat a gap of more than 5 seconds as a lost
        /// connection.
        /// </summary>
        DateTime _lastReceivedTime = DateTime.Now;

        /// <summary>
        /// Absent keys keep their current values, and the stability fields take effect even when
        /// the port settings prove incomplete. If PortName, BaudRate or DataBit is missing or zero,
        /// or a conversion throws, the method returns without configuring the service and leaves
        /// the status unchanged.
        /// </summary>
        public void Set(Dictionary<string, object> paramList)
        {
            string portName = null;
            int baudRate = 0;
            int dataBit = 0;
            bool autoConnect = false;
            string end = null;
            try
            {
                if (paramList.ContainsKey("PortName")) portName = paramList["PortName"].ToString();
                if (paramList.ContainsKey("BaudRate")) baudRate = Convert.ToInt32(paramList["BaudRate"]);
                if (paramList.ContainsKey("DataBit")) dataBit = Convert.ToInt32(paramList["DataBit"]);
                // The (bool) and (double) casts unbox, so the value must already be exactly that
                // type; anything else throws and is caught below.
                if (paramList.ContainsKey("AutoConnect")) autoConnect = (bool)paramList["AutoConnect"];
                if (paramList.ContainsKey("End")) end = paramList["End"].ToString();
                if (paramList.ContainsKey("StabilityCount")) _stabilityCount = Convert.ToInt32(paramList["StabilityCount"]);
                if (paramList.ContainsKey("Threshold")) _threshold = (double)paramList["Threshold"];
                if (paramList.ContainsKey("Reverse")) _reverse = (bool)paramList["Reverse"];
                if (paramList.ContainsKey("WaitTime")) _waitTime = Convert.ToInt32(paramList["WaitTime"]);
                if (string.IsNullOrEmpty(portName) || baudRate == 0 || dataBit == 0)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Logger.LogError("SetWeightParams", "Catch an exception: " + e.Message);
                return;
            }

            // Reached only with a port name and non-zero baud rate and data bits; moving to
            // DisConnect is what lets Connect proceed.
            _service.Setting(portName, baudRate, dataBit, autoConnect, end);
            _status = (int)DeviceStatusEnum.DisConnect;
        }

        /// <summary>
        /// Allowed only from DisConnect, and the name argument is not used. On success the status
        /// becomes Waiting.
        /// </summary>
        public bool Connect(string name)
        {
            if (_status != (int)DeviceStatusEnum.DisConnect)
            {
                return false;
            }
            bool ret = _service.Connect();

            if (ret)
            {
                _status = (int)DeviceStatusEnum.Waiting;
                // The callback is attached only after a successful connect, once however often that
                // happens, and is detached again in Disconnect.
                _service.OnScaleCallBackEvent -= ServiceOnOnScaleCallBackEvent;
                _service.OnScaleCallBackEvent += ServiceOnOnScaleCallBackEvent;
            }
            return ret;
        }

        /// <summary>
        /// Any message, including one rejected below, counts as a sign of life: it refreshes the
        /// timestamp and sets the status back to Waiting, which also ends Scanning.
        /// </summary>
        private void ServiceOnOnScaleCallBackEvent(object sender, SerialMsgEventArgs e)
        {
            _lastReceivedTime = DateTime.Now;
            _status = (int)DeviceStatusEnum.Waiting;
            string msg = e.Msg;
            // 正常状态有"+"符号
            if (!msg.Contains("."))
            {
                // Messages without a decimal point are logged and dropped before any cleaning.
                Logger.LogError("ServiceOnOnScaleCallBackEvent", "msg not contains '.' " + msg);
                return;
            }
            // Keeps only the text after the first '+'. For example, "=+ 0012.340kg\r\n" becomes "
            // 0012.340kg\r\n".
            if (msg.Contains("+")) msg = msg.Split("+")[1];
            // Strips markers, spaces, line breaks and units, so the example above ends as
            // "0012.340". Removing "-" also drops the sign of a negative reading.
            msg = msg.Replace("=", "");
            msg = msg.Replace("-", "");
            msg = msg.Replace(" ", "");
            msg = msg.Replace("\r\n", "");
            msg = msg.Replace("\r", "");
            msg = msg.Replace("\n", "");
            // "kg" is removed before "g", so neither unit leaves a stray letter behind.
            msg = msg.Replace("kg", "");
            msg = msg.Replace("g", "");
            if (string.IsNullOrEmpty(msg)) return;

            // With Reverse set, the cleaned text is read backwards; for example, "043.2100"
            // becomes "0012.340".
            if (_reverse)
            {
                msg = new string(msg.Reverse().ToArray());
            }

            // Updated before the stability check, so Watch follows every reading, not only stable
            // ones.
            _watchValue = msg;

            if (!StableWeight(msg))
            {
                return;
            }

            // Replaces any earlier stable packet. While the load stays steady, this runs on every
            // message and refreshes ReceiveTime.
            _info = new PacketInfo()
            {
                Weight = msg,
                ReceiveTime = DateTime.Now
            };
        }

        /// <summary>
        /// Returns true only when the last _stabilityCount readings all lie within _threshold of
        /// each other. Example with count 3 and threshold 0.005: 1.230, 1.232, 1.234 gives a spread
        /// of 0.004, so true. A next reading of 1.240 pushes out 1.230, the spread becomes 0.008,
        /// so false and the stable packet is cleared.
        /// </summary>
        private bool StableWeight(string weight)
        {
            // Readings below the threshold mean the scale is empty, so the last stable result and
            // the readings of the last item are cleared.
            if (StrUtil.ConvertToDouble(weight) < _threshold)
            {
                lock (_lock)
                {
                    _weightQueue.Clear();
                }
                _info = null;
                _playVoice = true;
                return false;
            }

            try
            {
                lock (_lock)
                {
                    // double.Parse throws on text the cleaning did not reduce to a number, and the
                    // catch below turns that into "not stable".
                    _weightQueue.Enqueue(double.Parse(weight));

                    // Dropping the oldest entry keeps the window at no more than _stabilityCount
                    // readings.
                    if (_weightQueue.Count > _stabilityCount)
                    {
                        _weightQueue.Dequeue();
                    }

                    // Nothing counts as stable until the window fills, so after a clear it takes
                    // _stabilityCount further messages.
                    if (_weightQueue.Count < _stabilityCount)
                    {
                        _playVoice = true;
                        return false;
                    }

                    double maxValue = _weightQueue.Max();
                    double minValue = _weightQueue.Min();
                    if (maxValue - minValue <= _threshold)
                    {
                        if (_playVoice)
                        {
                            Logger.LogDebug("StableWeight", "Weight stabled finished: " + weight);
                            _playVoice = false;
                        }
                        return true;
                    }
                    // A spread above the threshold clears the stable packet, so Scan waits for the
                    // load to settle again.
                    _info = null;
                    _playVoice = true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Refused from Invalid, which is also the state after a successful Disconnect, so Set must
        /// run again first. Otherwise the old port is closed, the status is forced to DisConnect
        /// (Connect would refuse anything else), and Connect runs again.
        /// </summary>
        public bool Reconnect(string name)
        {
            if (_status == (int)DeviceStatusEnum.Invalid)
            {
                return false;
            }

            bool ret = Disconnect();
            if (ret)
            {
                _status = (int)DeviceStatusEnum.DisConnect;
                return Connect(name);
            }

            return false;
        }

        /// <summary>
        /// First marks the device DisConnect if no message arrived within 5 seconds. It then polls
        /// every 100 ms until a stable packet exists or _waitTime is exceeded, and returns the
        /// packet or null. _info is not cleared here, so consecutive calls return the same packet
        /// until the scale empties or drifts.
        /// </summary>
        public PacketInfo Scan()
        {
            if (DateTime.Now - _lastReceivedTime > TimeSpan.FromSeconds(5))
            {
                _status = (int)DeviceStatusEnum.DisConnect;
            }

            if (_status <= (int)DeviceStatusEnum.Invalid)
            {
                return null;
            }

            _status = (int)DeviceStatusEnum.Scanning;

            int times = 0;
            while (_info == null)
            {
                if (times > _waitTime)
                {
                    break;
                }

                times++;
                Thread.Sleep(100);
            }

            return _info;
        }

        /// <summary>
        /// Refused when already Invalid. After a successful close, the handler is detached and the
        /// status drops to Invalid, so Set must be called again before Connect.
        /// </summary>
        public bool Disconnect()
        {
            if (_status == (int)DeviceStatusEnum.Invalid)
            {
                return false;
            }

            bool ret = _service.Disconnect();
            if (ret)
            {
                _service.OnScaleCallBackEvent -= ServiceOnOnScaleCallBackEvent;
                _status = (int)DeviceStatusEnum.Invalid;
            }
            return ret;
        }

        public string[] GetDeviceNames()
        {
            return null;
        }

        /// <summary>
        /// Reports DisConnect when the service has no client or the client says it is not
        /// connected; otherwise returns the last tracked status.
        /// </summary>
        public int GetStatus()
        {
            if (!_service.IsConnected())
            {
                _status = (int)DeviceStatusEnum.DisConnect;
            }

            return _status;
        }

        /// <summary>
        /// Applies the same 5-second staleness rule as Scan, but still returns the last cleaned
        /// reading, which may be old or unstable.
        /// </summary>
        public string Watch()
        {
            if (DateTime.Now - _lastReceivedTime > TimeSpan.FromSeconds(5))
            {
                _status = (int)DeviceStatusEnum.DisConnect;
            }
            return _watchValue;
        }
    }
}
