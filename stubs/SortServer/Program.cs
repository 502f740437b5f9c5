// Stand-in for the sort server: a TCP server speaking the station's line protocol (one JSON
// message per line). Login is accepted for any non-empty UserName; PlatScanned is answered with a
// SortResult whose slot is worked out from the barcode; Logout and ResetPlat are only logged.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SortServer
{
    public class Server
    {
        private readonly TcpListener _listener;

        /// <summary>
        /// Raised with every request a station sends.
        /// </summary>
        public event Action<JObject> OnRequest;

        public Server(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 9000;
            var address = args.Length > 1 ? IPAddress.Parse(args[1]) : IPAddress.Loopback;
            var server = new Server(address, port);
            server.Start();
            Console.WriteLine("Sort server listening on " + address + ":" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = _listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                    // Stopped.
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        /// <summary>
        /// The same barcode always goes to the same one of 20 slots.
        /// </summary>
        public static string SlotFor(string barcode)
        {
            return ((barcode ?? "").Sum(c => c) % 20 + 1).ToString();
        }

        public static JObject Answer(JObject request)
        {
            var service = (string)request["ServiceName"];
            switch (service)
            {
                case "Login":
                    var user = (string)request["UserName"];
                    return new JObject
                    {
                        ["ServiceName"] = "AckLogin",
                        ["Result"] = string.IsNullOrEmpty(user) ? "fail" : "success",
                        ["userName"] = user
                    };
                case "PlatScanned":
                    var barcode = (string)request["barcode"];
                    return new JObject
                    {
                        ["ServiceName"] = "SortResult",
                        ["barcode"] = barcode,
                        ["factualSlot"] = SlotFor(barcode),
                        ["msg"] = "SmSuccess",
                        ["errorCode"] = "0",
                        ["weight"] = request["weight"]
                    };
                default:
                    Console.WriteLine(service + " from " + (request["platID"] ?? request["platId"]));
                    return null;
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        Console.WriteLine("<- " + line);
                        JObject answer;
                        try
                        {
                            var request = JObject.Parse(line);
                            OnRequest?.Invoke(request);
                            answer = Answer(request);
                        }
                        catch (JsonException e)
                        {
                            Console.WriteLine("Not a JSON object: " + e.Message);
                            continue;
                        }
                        if (answer == null) continue;
                        var text = answer.ToString(Formatting.None);
                        Console.WriteLine("-> " + text);
                        writer.WriteLine(text);
                    }
                }
                catch (IOException)
                {
                    // The station went away.
                }
            }
        }
    }
}
