using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using TorviTro.Net.Tcp;
using TorviTro.Scan.Common.Bean;

namespace TorviTro.Scan.Common.Config
{
    /// <summary>
    /// 配置文件同步: one JSON object keyed by the public static properties of ScanConfigParam, all
    /// but the two sync flags.
    /// </summary>
    public static class ScanConfigUtil
    {
        private static IEnumerable<PropertyInfo> Params => typeof(ScanConfigParam)
            .GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Where(p => p.Name != nameof(ScanConfigParam.IsSynced) && p.Name != nameof(ScanConfigParam.IsConfigUpdate));

        /// <summary>
        /// Reads every value found in the file, keeps Tcp and Ftp non-null, and marks the
        /// parameters synced last.
        /// </summary>
        public static void Load(string path)
        {
            var json = JObject.Parse(File.ReadAllText(path));
            foreach (var param in Params)
            {
                if (json.TryGetValue(param.Name, out var token))
                {
                    param.SetValue(null, token.ToObject(param.PropertyType));
                }
            }

            ScanConfigParam.Tcp = json[nameof(ScanConfigParam.Tcp)]?.ToObject<NetConfigBean>() ?? new NetConfigBean();
            ScanConfigParam.Ftp = json[nameof(ScanConfigParam.Ftp)]?.ToObject<FtpInfo>() ?? new FtpInfo();
            ScanConfigParam.IsSynced = true;
        }

        public static void Save(string path)
        {
            var json = new JObject();
            foreach (var param in Params)
            {
                var value = param.GetValue(null);
                json[param.Name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            }

            File.WriteAllText(path, json.ToString());
        }
    }
}
