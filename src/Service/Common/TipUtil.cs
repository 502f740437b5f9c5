/*
 * Shows a HandyControl Growl warning and suppresses the same message text until `wait` seconds
 * pass, using a MemoryCache key with absolute expiry.
 */
using HandyControl.Controls;
using HandyControl.Data;
using System;
using System.Runtime.Caching;

namespace TorviTro.Scan.Service.Common
{
    public class TipUtil
    {
        private static readonly MemoryCache _cache = MemoryCache.Default;

        public static void CreateTip(string msg, int wait = 2)
        {
            var key = "tip:" + msg;
            if (_cache.Contains(key)) return;
            _cache.Add(key, true, DateTimeOffset.Now.AddSeconds(wait));
            Growl.Warning(new GrowlInfo() { Message = msg, WaitTime = wait });
        }
    }
}
