/*
 * Chosen by WeightServiceImpl for the Local device type or any unknown type. Every call reports
 * success, Scan always returns a new packet weighing "0.00" stamped with the current time, Watch
 * returns "0.00", and the status is always 1.
 */
using TorviTro.Scan.Common.Bean;
using System;
using System.Collections.Generic;

namespace TorviTro.Scan.Components.ScaleWeight.Local
{
    public class LocalWeightScaleControl : IWeightScaleControl
    {
        public bool Connect(string name)
        {
            return true;
        }

        public bool Reconnect(string name)
        {
            return true;
        }

        public void Set(Dictionary<string, object> paramList)
        {

        }

        public PacketInfo Scan()
        {
            PacketInfo info = new PacketInfo();
            info.Weight = "0.00";
            info.ReceiveTime = DateTime.Now;
            return info;
        }

        public bool Disconnect()
        {
            return true;
        }

        public string[] GetDeviceNames()
        {
            return null;
        }

        public int GetStatus()
        {
            return 1;
        }

        public string Watch()
        {
            return "0.00";
        }
    }
}
