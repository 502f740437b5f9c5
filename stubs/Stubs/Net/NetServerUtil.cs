// Stand-in for the maker's TorviTro.Net TCP server library: a listener for device clients that
// raises Active on connect, InActive on disconnect and Recv for each frame (one line when the
// frame length is 0, else that many bytes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TorviTroCommon.Common.Log;
using TorviTroNet.Services.NetServer.Eargs;
using TorviTroNet.Services.NetServer.Tools;

namespace TorviTroNet.Services.NetServer.Eargs
{
    public class EargsChannelRecv : EventArgs
    {
        public byte[] Content { get; set; }
    }

    public class EargsChannelActive : EventArgs
    {
        public string RemoteAddress { get; set; }
    }

    public class EargsChannelInActive : EventArgs
    {
        public string RemoteAddress { get; set; }
    }
}

namespace TorviTroNet.Services.NetServer.Tools
{
    public class JsonContentServer
    {
        private readonly TcpListener _listener;
        private readonly int _len;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private event EventHandler<EargsChannelRecv> RecvEvent;
        private event EventHandler<EargsChannelActive> ActiveEvent;
        private event EventHandler<EargsChannelInActive> InActiveEvent;

        public JsonContentServer(int port, int len)
        {
            _len = len;
            _listener = new TcpListener(IPAddress.Any, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "JsonContentServer " + port }.Start();
        }

        public void AddRecvEvent(EventHandler<EargsChannelRecv> handler) => RecvEvent += handler;

        public void AddActiveEvent(EventHandler<EargsChannelActive> handler) => ActiveEvent += handler;

        public void AddInActionEvent(EventHandler<EargsChannelInActive> handler) => InActiveEvent += handler;

        public bool IsConnected()
        {
            lock (_clients)
            {
                return _clients.Count > 0;
            }
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_clients)
            {
                _clients.ForEach(c => c.Close());
                _clients.Clear();
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    lock (_clients)
                    {
                        _clients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            var remote = client.Client.RemoteEndPoint?.ToString();
            ActiveEvent?.Invoke(this, new EargsChannelActive { RemoteAddress = remote });
            try
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                while (true)
                {
                    byte[] frame;
                    if (_len == 0)
                    {
                        var line = reader.ReadLine();
                        if (line == null) break;
                        frame = Encoding.UTF8.GetBytes(line.TrimEnd('\r'));
                    }
                    else
                    {
                        frame = new byte[_len];
                        stream.ReadExactly(frame, 0, _len);
                    }
                    RecvEvent?.Invoke(this, new EargsChannelRecv { Content = frame });
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
                Logger.LogInfo("JsonContentServer", "Client " + remote + " closed: " + e.Message);
            }
            lock (_clients)
            {
                _clients.Remove(client);
            }
            client.Close();
            InActiveEvent?.Invoke(this, new EargsChannelInActive { RemoteAddress = remote });
        }
    }
}

namespace TorviTro.Net.Tcp
{
    public class NetServerUtil
    {
        private static readonly Lazy<NetServerUtil> Lazy = new Lazy<NetServerUtil>(() => new NetServerUtil());
        private readonly Dictionary<string, JsonContentServer> _servers = new Dictionary<string, JsonContentServer>();

        public static NetServerUtil Instance => Lazy.Value;

        public JsonContentServer Create(string name, int port, int len)
        {
            lock (_servers)
            {
                ShutDown(name);
                var server = new JsonContentServer(port, len);
                _servers[name] = server;
                return server;
            }
        }

        public void ShutDown(string name)
        {
            lock (_servers)
            {
                if (_servers.Remove(name, out var server))
                {
                    server.Stop();
                }
            }
        }
    }
}
