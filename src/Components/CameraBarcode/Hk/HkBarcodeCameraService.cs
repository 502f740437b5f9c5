/*
 * Wraps a named TCP server from NetServerUtil. Start creates it from ServerPort and Len and
 * forwards its receive, connect and disconnect callbacks as this class's events, with itself as
 * sender. Stop shuts it down by ServerName. Set ServerPort and Len before calling Start, because
 * they are read only there.
 */
using System;
using TorviTro.Net.Tcp;
using TorviTro.Scan.Common.Bean;
using TorviTroCommon.Common.Log;
using TorviTroNet.Services.NetServer.Eargs;
using TorviTroNet.Services.NetServer.Tools;
using TorviTroCommon.Common;

namespace TorviTro.Scan.Components.CameraBarcode.Hk {
  public class HkBarcodeCameraService {
    public string ServerName = "BarcodeCamera";
    private JsonContentServer _server;

    public int ServerPort;
    public int Len;
    
    public event EventHandler<EargsChannelRecv> OnCallBackEvent;
    public event EventHandler<EargsChannelActive> OnConnectEvent;
    public event EventHandler<EargsChannelInActive> OnDisconnectEvent;

    public bool Start() {
      try {
          _server = NetServerUtil.Instance.Create(ServerName, ServerPort, Len);
          _server.AddRecvEvent((sender, recv) => {
            OnCallBackEvent?.TriggerEvent(this,recv);
          });
          _server.AddActiveEvent((sender, active) => {
            OnConnectEvent?.TriggerEvent(this,active);
          });
          _server.AddInActionEvent((sender, active) => {
            OnDisconnectEvent?.TriggerEvent(this,active);
          });
          Logger.LogInfo("Start", "Start barcode service successfully");
          return true;
      } catch (Exception e) {
          Logger.LogError("Start", "Start barcode server error: " + e.Message);
          return false;
      }
    }

    public bool Stop() {
      if (_server == null) {
        // A service that was never started, or is already stopped, counts as stopped.
        return true;
      }
      try {
        NetServerUtil.Instance.ShutDown(ServerName);
        _server = null;
        return true;
      } catch (Exception e) {
        Logger.LogError("Stop", "Stop barcode server error: " + e.Message);
        return false;
      }
    }

    public bool IsConnected() {
      return _server != null && _server.IsConnected();
    }
  }
}
