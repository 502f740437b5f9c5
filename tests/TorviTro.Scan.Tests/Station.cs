using System.IO;
using System.Net;
using System.Net.Sockets;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorviTro.Scan.Tests
{
    /// <summary>
    /// Loads the shipped settings file the way App does, with the device types every test shares:
    /// ServicesTool builds its services once, from the types set before its first use.
    /// </summary>
    public static class Station
    {
        public static void Load()
        {
            ScanConfigUtil.Load(Path.Combine(System.AppContext.BaseDirectory, "Config", "ScanConfig.json"));
            ScanConfigParam.ScanModel = ScanModelEnum.Scan2;
            ScanConfigParam.WeightDeviceType = WeightDeviceTypeEnum.Df;
            ScanConfigParam.UploadModel = UploadModelEnum.Ftp;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
