// Stand-in for the maker's TorviTro.Net TCP client library: one line-delimited UTF-8 connection to
// the sort server, reconnecting when the config asks for it.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using TorviTroCommon.Common.Log;
using TorviTroNet.Services.NetClient.Eargs;

namespace TorviTroNet.Services.NetClient.Eargs
{
    public class EargsChannelRecv : EventArgs
    {
        public byte[] Content { get; set; }
    }
}

namespace TorviTro.Net.Tcp
{
    public class NetConfigBean
    {
        public string ServerName { get; set; }
        public string ServerIp { get; set; }
        public int ServerPort { get; set; }
        public bool Reconnection { get; set; }
    }

    public static class NetMsgUtil
    {
        public static string GetElement(string key, JObject obj)
        {
            return obj?[key]?.ToString();
        }
    }

    public class NetClientUtil
    {
        private static readonly Lazy<NetClientUtil> Lazy = new Lazy<NetClientUtil>(() => new NetClientUtil());
        private readonly object _lock = new object();
        private TcpClient _client;
        private Stream _stream;
        private NetConfigBean _config;
        private EventHandler<EargsChannelRecv> _handler;
        private volatile int _generation;

        public static NetClientUtil Instance => Lazy.Value;

        /// <summary>
        /// Connects in the background and hands every received line to the handler; with
        /// Reconnection it connects again after a lost or refused connection.
        /// </summary>
        public void Connect(NetConfigBean config, EventHandler<EargsChannelRecv> handler)
        {
            Disconnect();
            _config = config;
            _handler = handler;
            var generation = _generation;
            new Thread(() => ReceiveLoop(config, generation)) { IsBackground = true, Name = "NetClient " + config.ServerName }.Start();
        }

        public void Disconnect()
        {
            lock (_lock)
            {
                _generation++;
                _client?.Close();
                _client = null;
                _stream = null;
            }
        }

        public bool IsConnected()
        {
            lock (_lock)
            {
                return _client != null && _client.Connected;
            }
        }

        public void SendMsgToClients(string msg)
        {
            var bytes = Encoding.UTF8.GetBytes(msg + "\n");
            lock (_lock)
            {
                if (_stream == null) throw new IOException("Not connected to " + _config?.ServerIp);
                _stream.Write(bytes, 0, bytes.Length);
            }
        }

        private void ReceiveLoop(NetConfigBean config, int generation)
        {
            while (generation == _generation)
            {
                try
                {
                    var client = new TcpClient();
                    client.Connect(config.ServerIp, config.ServerPort);
                    StreamReader reader;
                    lock (_lock)
                    {
                        if (generation != _generation)
                        {
                            client.Close();
                            return;
                        }
                        _client = client;
                        _stream = client.GetStream();
                        reader = new StreamReader(_stream, new UTF8Encoding(false));
                    }
                    Logger.LogInfo("NetClientUtil", "Connected to " + config.ServerIp + ":" + config.ServerPort);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        _handler?.Invoke(this, new EargsChannelRecv { Content = Encoding.UTF8.GetBytes(line.TrimEnd('\r')) });
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                    Logger.LogError("NetClientUtil", "Connection to " + config.ServerIp + ":" + config.ServerPort + " failed: " + e.Message);
                }
                lock (_lock)
                {
                    if (generation != _generation) return;
                    _client?.Close();
                    _client = null;
                    _stream = null;
                }
                if (!config.Reconnection) return;
                Thread.Sleep(1000);
            }
        }
    }
}
