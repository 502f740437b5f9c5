/*
 * Adapts a TCP barcode service to the barcode-camera interface. Each received message is decoded
 * as UTF-8, split on commas into a packet, shown by Watch and, while status is not 0, queued for
 * Scan. Status becomes 1 only when the service reports a client connecting, not when Connect
 * succeeds. Scan blocks until a packet is queued.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using TorviTro.Scan.Common.Bean;
using TorviTroNet.Services.NetServer.Eargs;
using System.Text;

namespace TorviTro.Scan.Components.CameraBarcode.Hk {
  public class HkBarcodeCameraControl : IBarcodeCameraControl {
    private readonly HkBarcodeCameraService _service = new HkBarcodeCameraService();

    private int _status = 0; //0关闭，1打开
    private PacketInfo _watchValue;
    
    // 缓存队列，最大10000
    private readonly BlockingCollection<PacketInfo> _packageQueue = new BlockingCollection<PacketInfo>(10000);

    public bool Connect(string name) {
      if (_status != 0) {
        return false;
      }

      bool res = _service.Start();
      if (res) {
        _service.OnCallBackEvent += ServiceOnOnScanCallBackEvent;
        _service.OnConnectEvent += ServiceOnOnConnectEvent;
        _service.OnDisconnectEvent += ServiceOnOnCameraDisconnectEvent;
      }

      return res;
    }

    private void ServiceOnOnConnectEvent(object sender, EargsChannelActive e) {
      _status = 1;
    }

    private void ServiceOnOnCameraDisconnectEvent(object sender, EargsChannelInActive e) {
      _status = 0;
    }

    private void ServiceOnOnScanCallBackEvent(object sender, EargsChannelRecv e) {
      string code = Encoding.UTF8.GetString(e.Content); 
      if (string.IsNullOrEmpty(code)) {
        _watchValue = null;
        return;
      }

      // A message "A,B" gives Barcode "A" and the list [A, B], with no trimming or de-duplication.
      string[] barcodes = code.Split(",");
      PacketInfo info = new PacketInfo() {
        Barcode = barcodes[0],
        BarcodeList = new List<string>(barcodes),
        ImageData1 = null,
        ImageData2 = null,
        ReceiveTime = DateTime.Now,
      };
      if (!_packageQueue.IsAddingCompleted && _status != 0) {
        _packageQueue.Add(info);
      }
      _watchValue = info;
    }

    public bool Reconnect(string name) {
      return Disconnect() && Connect(name);
    }

    public void Set(Dictionary<string, object> paramList) {
      if (paramList.ContainsKey("Port")) {
        // A non-numeric Port makes int.Parse throw. The new port only takes effect at the next
        // Connect, which starts the service.
        _service.ServerPort = int.Parse(paramList["Port"].ToString() ?? "2000");
        _service.Len = 0;
      }
    }

    public PacketInfo Scan() {
      return _packageQueue.Take();
    }

    public bool Disconnect() {
      // Stop is called whatever the status, so Reconnect also works on a service that is already
      // offline.
      bool res = _service.Stop();
      if (res) {
        _service.OnCallBackEvent -= ServiceOnOnScanCallBackEvent;
        _service.OnConnectEvent -= ServiceOnOnConnectEvent;
        _service.OnDisconnectEvent -= ServiceOnOnCameraDisconnectEvent;
        _status = 0;
      }

      return res;
    }

    public string[] GetDeviceNames() {
      return null;
    }

    public int GetStatus() {
      return _status;
    }

    public PacketInfo Watch() {
      return _watchValue;
    }
  }
}
