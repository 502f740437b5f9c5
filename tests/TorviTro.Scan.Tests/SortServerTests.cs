/*
 * Drives the station's TCP client against an in-process Server on loopback, connected with
 * ScanServerMsgReceiver's JsonClientHandler. Each request the server gets is queued in _requests,
 * and Listen captures the app's broadcasts in blocking collections, so tests wait with timeouts
 * instead of fixed sleeps. The tests cover login, sending a scanned parcel and showing its sort
 * result, reading SortResult messages, and the Scan3 and Scan4 mode services. Those services are
 * expected to answer only between Prepared and Dispose. Receive feeds JSON straight to the
 * handler, bypassing the socket.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using SortServer;
using TorviTro.Language.Extension;
using TorviTro.Net.Tcp;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Common.Message;
using TorviTro.Scan.Service;
using TorviTro.Scan.Service.Scan;
using TorviTro.Scan.ViewModels;
using TorviTroCommon.Common.Utils;
using TorviTroNet.Services.NetClient.Eargs;
using Xunit;

namespace TorviTro.Scan.Tests
{
    /// <summary>
    /// The station's client against the sort-server stand-in on 127.0.0.1, connected as App
    /// connects it.
    /// </summary>
    public class SortServerTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; the client later reads it back from
        /// _server.Port.
        /// </summary>
        private readonly Server _server = new Server(IPAddress.Loopback, 0);
        private readonly BlockingCollection<JObject> _requests = new BlockingCollection<JObject>();

        public SortServerTests()
        {
            Station.Load();
            // Subscribes before Start so that no request is missed.
            _server.OnRequest += _requests.Add;
            _server.Start();
            var tcp = new NetConfigBean { ServerName = "SortServer", ServerIp = "127.0.0.1", ServerPort = _server.Port, Reconnection = true };
            NetClientUtil.Instance.Connect(tcp, ScanServerMsgReceiver.Instance.JsonClientHandler);
            // Waits up to 50 × 100 ms = 5 s for the connection without asserting; a failed connect
            // shows up later as a timed-out TryTake.
            for (var i = 0; i < 50 && !NetClientUtil.Instance.IsConnected(); i++) Thread.Sleep(100);
        }

        public void Dispose()
        {
            // The client disconnects before the server stops.
            NetClientUtil.Instance.Disconnect();
            _server.Stop();
        }

        /// <summary>
        /// Uninstalls the name before registering it, so each test gets a fresh collection for that
        /// broadcast.
        /// </summary>
        private static BlockingCollection<T> Listen<T>(string name)
        {
            var received = new BlockingCollection<T>();
            Broadcast.UninstallBroadcast(name);
            Broadcast.RegisterBroadcast<T>(name, received.Add);
            return received;
        }

        [Fact]
        public void LoginIsAcknowledgedWithTheWorkerNameAndRefusedWithoutAName()
        {
            var logins = Listen<bool>("LoginEvent");

            // A named login is expected to broadcast true and to set WorkerName; an empty name is
            // expected to broadcast false.
            ScanServerMsgSender.SendLoginRequest("worker7", "secret");
            Assert.True(logins.TryTake(out var accepted, 5000));
            Assert.True(accepted);
            Assert.Equal("worker7", ScanWorkingParam.WorkerName);

            ScanServerMsgSender.SendLoginRequest("", "secret");
            Assert.True(logins.TryTake(out var refused, 5000));
            Assert.False(refused);
        }

        [Fact]
        public void ScannedParcelIsSentAndItsSortResultIsShown()
        {
            var sortInfos = Listen<SortInfo>("UpdateSortInfoEvent");
            ScanWorkingParam.WorkerNumber = "worker7";
            var sortCount = ScanWorkingParam.SortCount;
            // The config flag is cleared first, so the true repeatValid checked below can only
            // come from running the switch command on a view model whose IsRepeatValid is true.
            ScanConfigParam.IsRepeatValid = false;
            new PanelLeftViewModel(null) { IsRepeatValid = true }.RepeatValidSwitchCommand.Execute(null);
            var packet = new PacketInfo { Barcode = "SF1234567890", Weight = "1.25", Length = "30", Width = "20", Height = "10", Volume = "6000" };

            ScanServerMsgSender.SendBarcodeRequest(packet, "scanner", 1000);

            // Each field must reach the server unchanged, and repeatValid must arrive as a JSON
            // boolean rather than a string.
            Assert.True(_requests.TryTake(out var request, 5000));
            Assert.Equal("PlatScanned", (string)request["ServiceName"]);
            Assert.Equal(ScanConfigParam.PlatId, (string)request["platId"]);
            Assert.Equal("SF1234567890", (string)request["barcode"]);
            Assert.Equal(new[] { "1.25", "30", "20", "10", "6000" },
                new[] { (string)request["weight"], (string)request["length"], (string)request["width"], (string)request["height"], (string)request["volume"] });
            Assert.Equal(packet.Uuid, (string)request["uuid"]);
            Assert.Equal("scanner", (string)request["scanDevice"]);
            Assert.Equal(JTokenType.Boolean, request["repeatValid"].Type);
            Assert.True((bool)request["repeatValid"]);

            // The server's answer comes back as a sort-info broadcast with the slot from
            // Server.SlotFor, and it raises SortCount by exactly one.
            Assert.True(sortInfos.TryTake(out var sortInfo, 5000));
            Assert.Equal(Server.SlotFor("SF1234567890"), sortInfo.FactualSlot);
            Assert.Equal(sortCount + 1, ScanWorkingParam.SortCount);
            Assert.Equal("SF1234567890", ScanWorkingParam.LastResponseBarcode);
        }

        [Fact]
        public void SortResultAppendsTheDescriptionAndIgnoresMessagesItCannotRead()
        {
            var sortInfos = Listen<SortInfo>("UpdateSortInfoEvent");
            var sortCount = ScanWorkingParam.SortCount;

            // "des" is appended to the slot in brackets ("12" + "full" gives "12[full]"), and msg
            // is translated through LangUtil; the NotEmpty check shows that the key resolves.
            Receive("{\"ServiceName\":\"SortResult\",\"barcode\":\"A12345678\",\"factualSlot\":\"12\",\"des\":\"full\",\"msg\":\"SmSuccess\"}");
            Assert.True(sortInfos.TryTake(out var sortInfo, 1000));
            Assert.Equal("12[full]", sortInfo.FactualSlot);
            Assert.Equal(LangUtil.GetLang("SmSuccess"), sortInfo.Msg);
            Assert.NotEmpty(sortInfo.Msg);
            Assert.Equal(sortCount + 1, ScanWorkingParam.SortCount);

            // A message without ServiceName and text that is not JSON are both expected to give no
            // broadcast within 300 ms and to leave SortCount unchanged.
            Receive("{\"barcode\":\"B12345678\",\"factualSlot\":\"3\"}");
            Receive("not json");
            Assert.False(sortInfos.TryTake(out _, 300));
            Assert.Equal(sortCount + 1, ScanWorkingParam.SortCount);
        }

        [Fact]
        public void ModeHandlersAnswerTheServerOnlyUntilDisposed()
        {
            // Only manual scanning stays enabled, so weight, volume, image upload and reminders
            // are off while the mode services run.
            ScanConfigParam.IsManualScanEnable = true;
            ScanConfigParam.IsWeightEnable = ScanConfigParam.IsVolumeEnable = ScanConfigParam.IsImageUpload = ScanConfigParam.IsRemindEnable = false;
            var msgInfos = Listen<SortInfo>("UpdateMsgInfoEvent");
            const string sortResult = "{\"ServiceName\":\"SortResult\",\"barcode\":\"C12345678\",\"factualSlot\":\"4\",\"weight\":\"2\"}";
            var services = new IScanService[] { new Scan3ServiceImpl(), new Scan4ServiceImpl() };

            foreach (var service in services) service.Prepared();
            Receive(sortResult);
            // With two services prepared, one SortResult is expected to give exactly two message
            // broadcasts carrying weight "2".
            Assert.Equal(2, Drain(msgInfos).Count(info => info.Weight == "2"));

            foreach (var service in services) service.Dispose();
            // The 600 ms pause and the drain clear out anything still pending from before Dispose,
            // so only the new SortResult is judged over the next 1.1 s.
            Thread.Sleep(600);
            Drain(msgInfos);
            Receive(sortResult);
            Thread.Sleep(1100);
            Assert.Empty(Drain(msgInfos));
        }

        /// <summary>
        /// Takes only what is already queued, without waiting, and leaves the collection empty.
        /// </summary>
        private static List<T> Drain<T>(BlockingCollection<T> received)
        {
            var items = new List<T>();
            while (received.TryTake(out var item)) items.Add(item);
            return items;
        }

        /// <summary>
        /// Calls the handler directly with UTF-8 bytes and a null sender, the same entry point that
        /// bytes from the socket use.
        /// </summary>
        private static void Receive(string json)
        {
            ScanServerMsgReceiver.Instance.JsonClientHandler(null, new EargsChannelRecv { Content = Encoding.UTF8.GetBytes(json) });
        }
    }
}
