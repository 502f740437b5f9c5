// Stand-in for the maker's TorviTro.Net serial library, on System.IO.Ports. Frames: each
// occurrence of the end marker opens a frame that keeps the marker at its front and runs to the
// next marker; with an empty marker, one frame per line. With autoConnect, a dropped port is
// reopened.
using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using TorviTroCommon.Common.Log;

namespace TorviTro.Net.Serial
{
    public class SerialMsgEventArgs : EventArgs
    {
        public string Msg { get; set; }
    }

    public class SerialClient
    {
        private readonly SerialPort _port;
        private readonly bool _autoConnect;
        private readonly string _end;
        private readonly StringBuilder _buffer = new StringBuilder();
        private volatile bool _running;

        public event EventHandler<SerialMsgEventArgs> OnMsgReceivedEvent;

        public SerialClient(string portName, int baudRate, int dataBit, bool autoConnect, string end)
        {
            _port = new SerialPort(portName, baudRate, Parity.None, dataBit, StopBits.One)
            {
                ReadTimeout = 500,
                Encoding = Encoding.Latin1
            };
            _autoConnect = autoConnect;
            _end = end ?? "";
        }

        public void Start()
        {
            _port.Open();
            _running = true;
            new Thread(ReadLoop) { IsBackground = true, Name = "SerialClient " + _port.PortName }.Start();
        }

        public void Close()
        {
            _running = false;
            _port.Close();
        }

        public bool IsConnect()
        {
            return _port.IsOpen;
        }

        private void ReadLoop()
        {
            var chunk = new byte[256];
            while (_running)
            {
                try
                {
                    if (!_port.IsOpen)
                    {
                        _port.Open();
                    }
                    var count = _port.Read(chunk, 0, chunk.Length);
                    _buffer.Append(Encoding.Latin1.GetString(chunk, 0, count));
                    EmitFrames();
                }
                catch (TimeoutException)
                {
                    // No data yet.
                }
                catch (Exception e) when (e is IOException || e is InvalidOperationException || e is UnauthorizedAccessException)
                {
                    if (!_running) return;
                    Logger.LogError("SerialClient", _port.PortName + ": " + e.Message);
                    if (!_autoConnect)
                    {
                        _running = false;
                        return;
                    }
                    try
                    {
                        _port.Close();
                    }
                    catch (IOException)
                    {
                    }
                    Thread.Sleep(1000);
                }
            }
        }

        private void EmitFrames()
        {
            var text = _buffer.ToString();
            var marker = _end.Length > 0 ? _end : "\n";
            var start = _end.Length > 0 ? text.IndexOf(marker, StringComparison.Ordinal) : 0;
            if (start < 0)
            {
                _buffer.Clear();
                return;
            }
            while (true)
            {
                var next = text.IndexOf(marker, _end.Length > 0 ? start + marker.Length : start, StringComparison.Ordinal);
                if (next < 0) break;
                var frameEnd = _end.Length > 0 ? next : next + 1;
                OnMsgReceivedEvent?.Invoke(this, new SerialMsgEventArgs { Msg = text.Substring(start, frameEnd - start) });
                start = frameEnd;
            }
            _buffer.Clear().Append(text, start, text.Length - start);
        }
    }
}
