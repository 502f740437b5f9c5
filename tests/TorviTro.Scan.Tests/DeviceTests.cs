/*
 * Tests the device-facing code against real peers. A socat pseudo-terminal pair feeds scale frames
 * to the configured weight service, and a pyftpdlib server on a free loopback port receives
 * pictures from UploadTask. In-process checks cover the Dh camera reconnect, the typing of
 * volume-camera parameters and the disk percent text. xUnit builds a new instance for each test,
 * so every test gets its own temp directory, and StartPeer records each external process so
 * Dispose can end it. The settings live in static ScanConfigParam, ScanWorkingParam and
 * ServicesTool members, so each test sets every value it reads before it calls the code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Components.CameraBarcode.Dh;
using TorviTro.Scan.Components.CameraVolume.Hk.Bean;
using TorviTro.Scan.Components.ScaleWeight.Df;
using TorviTro.Scan.Service.Common;
using TorviTro.Scan.Task;
using Xunit;

namespace TorviTro.Scan.Tests
{
    /// <summary>
    /// The Df scale on one end of a socat pseudo-terminal pair, the FTP upload against a real
    /// server on 127.0.0.1, and the device parameter and disk figures.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// A per-test folder named "scan-" plus a 32-digit GUID without dashes. It holds the pty
        /// links, the FTP root and the local pictures, and Dispose deletes it recursively.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "scan-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every process started by StartPeer. Dispose kills each one together with its child
        /// processes.
        /// </summary>
        private readonly List<Process> _peers = new List<Process>();

        public DeviceTests()
        {
            Station.Load();
            Directory.CreateDirectory(_dir);
        }

        /// <summary>
        /// The peers are stopped before the folder is deleted, because their pty links and the FTP
        /// root both live inside _dir.
        /// </summary>
        public void Dispose()
        {
            foreach (var peer in _peers)
            {
                peer.Kill(true);
                peer.WaitForExit();
            }
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Adds the process to _peers before polling, so Dispose still kills it if the readiness
        /// assert fails.
        /// </summary>
        private void StartPeer(string file, string arguments, Func<bool> ready)
        {
            _peers.Add(Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardError = true, RedirectStandardOutput = true }));
            // Polls every 100 ms, at most 100 times (about 10 s), then checks once more so that a
            // slow start fails with the program's name.
            for (var i = 0; i < 100 && !ready(); i++) Thread.Sleep(100);
            Assert.True(ready(), file + " did not start");
        }

        /// <summary>
        /// Packs GetWeight's result and its reported code into one tuple so tests can compare both
        /// at once, as in (1, false) before any frame arrives.
        /// </summary>
        private static (int code, bool ok) ReadWeight(out PacketInfo packet)
        {
            var code = 0;
            packet = new PacketInfo();
            // The callback keeps the last code passed to it, and the code stays 0 if the callback
            // is never called.
            var ok = ScanUtil.GetWeight(packet, (i, s) => code = i);
            return (code, ok);
        }

        /// <summary>
        /// Serializes the scale settings into DeviceWeightParams, the same JSON form the service
        /// reads back through ScanUtil.GetScaleParams. End "+" matches the sign that starts every
        /// test frame.
        /// </summary>
        private static void SetScale(string port, bool reverse)
        {
            ScanConfigParam.DeviceWeightParams = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                {"PortName", port}, {"BaudRate", 9600}, {"DataBit", 8}, {"AutoConnect", true}, {"End", "+"}, {"Reverse", reverse}, {"WaitTime", 10}
            });
            // Disconnects before the new params are applied and connects again afterwards,
            // asserting that the new connection opens.
            ServicesTool.WeightService.DisconnectScale();
            ServicesTool.WeightService.SetScaleParams(ScanUtil.GetScaleParams());
            Assert.True(ServicesTool.WeightService.ConnectScale());
        }

        [Fact]
        public void ScaleFramesBecomeTheParcelWeightWithinTheRules()
        {
            var scale = Path.Combine(_dir, "scale");
            var feed = Path.Combine(_dir, "feed");
            // Links two raw pty ends with echo off: the service opens "scale" and the test writes
            // into "feed". The peer counts as ready once both links exist.
            StartPeer("socat", $"pty,raw,echo=0,link={scale} pty,raw,echo=0,link={feed}", () => File.Exists(scale) && File.Exists(feed));
            // The rules under test: 3 equal readings, a tolerance of 0.01, limits from 0.1 to 50,
            // and no earlier request weight.
            ScanConfigParam.SameWeightCount = 3;
            ScanConfigParam.SameWeightErrorCompensation = 0.01;
            ScanConfigParam.WeightLimits = "0.1-50";
            ScanWorkingParam.LastRequestWeight = null;
            SetScale(scale, false);

            // Before any frame has arrived, GetWeight is expected to report code 1 and fail.
            Assert.Equal((1, false), ReadWeight(out _));

            // The leading "+" is the frame marker, so each write forms one frame; the expected
            // weight is the text between the sign and "kg".
            var frame = "+0001.234kg\r\n";
            using var writer = new FileStream(feed, FileMode.Open, FileAccess.Write);
            // Rewrites the current frame every 20 ms until the writer is disposed at the end of
            // the method; that ends the loop through IOException or ObjectDisposedException.
            var sending = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // Volatile.Read ensures this thread sees the frame that the test swaps in
                        // with Volatile.Write.
                        var bytes = Encoding.ASCII.GetBytes(Volatile.Read(ref frame));
                        writer.Write(bytes);
                        writer.Flush();
                        Thread.Sleep(20);
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
            }) { IsBackground = true };
            sending.Start();
            // A scale silent for 5 s counts as disconnected until its frames arrive again.
            Thread.Sleep(500);

            // After 500 ms at one frame per 20 ms, about 25 equal frames have arrived, well over
            // SameWeightCount 3, so a steady weight is expected.
            Assert.Equal((0, true), ReadWeight(out var steady));
            Assert.Equal("0001.234", steady.Weight);

            // Asking again with the same weight recorded as the last request is expected to be
            // refused with code 3.
            ScanWorkingParam.LastRequestWeight = steady.Weight;
            Assert.Equal((3, false), ReadWeight(out _));

            // 99.000 lies above the 0.1-50 limit, and after 500 ms of such frames GetWeight is
            // expected to report code 4.
            Volatile.Write(ref frame, "+0099.000kg\r\n");
            Thread.Sleep(500);
            Assert.Equal((4, false), ReadWeight(out _));

            // Clears the last request weight so the repeat rule does not refuse the reversed
            // reading.
            ScanWorkingParam.LastRequestWeight = null;
            SetScale(scale, true);
            // With Reverse on, "432.1000" read backwards gives "0001.234", which lies inside the
            // limits.
            Volatile.Write(ref frame, "+432.1000kg\r\n");
            Thread.Sleep(500);
            Assert.Equal((0, true), ReadWeight(out var reversed));
            Assert.Equal("0001.234", reversed.Weight);
            // Releases the configured scale so a separate DfWeightScaleService can open the same
            // pty.
            ServicesTool.WeightService.DisconnectScale();

            // A second connect, as after 5 s of silence, gives up the port the first one opened.
            var service = new DfWeightScaleService();
            service.Setting(scale, 9600, 8, true, "+");
            Assert.True(service.Connect());
            // A second Connect on an already connected service is expected to succeed as well.
            Assert.True(service.Connect());
            service.Disconnect();
            // The handler is attached only after Disconnect. The sender still writes about 25
            // frames in the next 500 ms, and zero counted frames shows that no reader from either
            // Connect still delivers them.
            var frames = 0;
            service.OnScaleCallBackEvent += (s, e) => frames++;
            Thread.Sleep(500);
            Assert.Equal(0, frames);
        }

        [Fact]
        public void PicturesGoToTheirDayFolderStayWhenRefusedAndLargeOnesDropped()
        {
            // pyftpdlib serves root with write access (-w) for one user; the peer counts as ready
            // once a TCP connect to the port succeeds.
            var port = Station.FreePort();
            var root = Directory.CreateDirectory(Path.Combine(_dir, "ftp")).FullName;
            StartPeer("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {port} -w -d {root} -u station -P secret", () =>
            {
                try
                {
                    using var probe = new TcpClient("127.0.0.1", port);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
            var pictures = Directory.CreateDirectory(Path.Combine(_dir, "pic")).FullName;
            ScanConfigParam.LocalPicDir = pictures + "/";
            // The first login uses a wrong password. The assertions below expect PicBasePath to
            // give Pic/<PlatId>/<creation year>/<day>, with the day taken from a timestamp in the
            // file name or otherwise from the creation date.
            ScanConfigParam.Ftp = new FtpInfo { FtpHost = "127.0.0.1", FtpPort = port, FtpUser = "station", FtpPwd = "wrong", PicBasePath = "Pic/{plat}/{cyyyy}/{iyyyy}{iMM}{idd}" };
            // Uploading is enabled, not limited to idle time, and the station counts as logged in.
            ScanConfigParam.IsImageUpload = true;
            ScanConfigParam.IsUploadByFree = false;
            ScanWorkingParam.IsLoggedIn = true;
            // Connect is expected to return true even with the wrong password; the refusal shows
            // only when the upload runs.
            ServicesTool.UploadService.Set(ScanUtil.GetFtpParams());
            Assert.True(ServicesTool.UploadService.Connect());
            // Three pictures: 1000 bytes with a timestamp in the name, 2000 bytes without one, and
            // 5 MiB (5,242,880 bytes).
            File.WriteAllBytes(Path.Combine(pictures, "JT0001122334455_20240305140304.jpg"), new byte[1000]);
            File.WriteAllBytes(Path.Combine(pictures, "B1234567_2.jpg"), new byte[2000]);
            File.WriteAllBytes(Path.Combine(pictures, "C1234567_3.jpg"), new byte[5 * 1024 * 1024]);
            // The creation time of the file without a timestamp gives the year and day folder
            // expected on the server.
            var created = File.GetCreationTime(Path.Combine(pictures, "B1234567_2.jpg"));

            new UploadTask().ExecuteTask();
            // The first run is refused, yet the 5 MiB file is already gone while the two small
            // files stay for a later run.
            Assert.Equal(new[] { "B1234567_2.jpg", "JT0001122334455_20240305140304.jpg" }, Directory.GetFiles(pictures).Select(Path.GetFileName).OrderBy(n => n));

            // The correct password comes from the same field that pyftpdlib was started with.
            ScanConfigParam.Ftp.FtpPwd = "secret";
            ServicesTool.UploadService.Set(ScanUtil.GetFtpParams());
            Assert.True(ServicesTool.UploadService.Connect());
            new UploadTask().ExecuteTask();

            // The year folder comes from the creation time for both files, including the one whose
            // name carries its own timestamp.
            var remote = Path.Combine(root, "Pic", ScanConfigParam.PlatId, created.Year.ToString());
            Assert.True(File.Exists(Path.Combine(remote, "20240305", "JT0001122334455_20240305140304.jpg")));
            // The length check shows that the whole file arrived, not only its name.
            Assert.Equal(2000, new FileInfo(Path.Combine(remote, created.ToString("yyyyMMdd"), "B1234567_2.jpg")).Length);
            // Every file that was uploaded is expected to be removed locally.
            Assert.Empty(Directory.GetFiles(pictures));
        }

        [Fact]
        public void DhCameraRestartedWhileOfflineIsConnectedAgain()
        {
            var config = Path.Combine(_dir, "dh.cfg");
            // An empty config file is enough for Set to accept the path.
            File.WriteAllText(config, "");
            var camera = new DhBarcodeCameraControl();
            camera.Set(new Dictionary<string, object> { { "ConfigPath", config } });

            // Reconnect is given /bin/true, which does nothing and exits with 0. Reconnect is
            // expected to return true, and GetStatus to give 1 afterwards.
            Assert.True(camera.Reconnect("/bin/true"));
            Assert.Equal(1, camera.GetStatus());
        }

        [Fact]
        public void VolumeCameraParametersFromJsonKeepTheTypesOfTheirDefaults()
        {
            // Newtonsoft reads untyped JSON integers as long, fractions as double and arrays as
            // JArray, so UpdateValue must convert each value to its default's type.
            var stored = JsonConvert.DeserializeObject<Dictionary<string, object>>(
                "{\"RgbExposure\":60,\"Calibration\":[1,2,3,4],\"RemoveCornerRatio\":0.25,\"MinPackageRatio\":1,\"RefreshCalibParam\":true}");
            var parameters = new HkVolumeCameraParams();
            foreach (var item in stored)
            {
                parameters.UpdateValue(item.Key, item.Value);
            }

            // The long 60 becomes an int, and the JArray becomes an int[].
            Assert.Equal(60, Assert.IsType<int>(parameters.RgbExposure.Value));
            Assert.Equal(new[] { 1, 2, 3, 4 }, Assert.IsType<int[]>(parameters.Calibration.Value));
            Assert.Equal(0.25f, Assert.IsType<float>(parameters.RemoveCornerRatio.Value));
            // The integer 1 is expected to become the float 1, because MinPackageRatio's default
            // is a float.
            Assert.Equal(1f, Assert.IsType<float>(parameters.MinPackageRatio.Value));
            // The key RefreshCalibParam is expected to set RefreshCalibrationParam.
            // BigPackageRatio, absent from the JSON, keeps its disabled default.
            Assert.True(parameters.RefreshCalibrationParam.Enable);
            Assert.False(parameters.BigPackageRatio.Enable);
        }

        /// <summary>
        /// FreeSize/TotalSize is truncated to a whole percent: 45.678 gives "45%", not "46%", and
        /// 7.5 gives "7%".
        /// </summary>
        [Theory]
        [InlineData(7.5f, "7%")]
        [InlineData(45.678f, "45%")]
        [InlineData(100f, "100%")]
        public void DiskFreeShowsTheWholePercent(float free, string text)
        {
            Assert.Equal(text, new DiskInfo { TotalSize = 100, FreeSize = free }.PercentText);
        }
    }
}
