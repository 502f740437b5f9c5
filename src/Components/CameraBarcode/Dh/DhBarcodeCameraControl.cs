/*
 * Adapts a DH camera service to the barcode-camera interface. Each scan callback refreshes a
 * preview packet returned by Watch and, for most results, merges barcodes, images and dimensions
 * into an accumulated packet. Scan hands out a copy of that packet and starts a fresh one, so all
 * codes reported between two Scan calls come back together. One lock guards the accumulated
 * packet, while the preview is replaced without it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LogisticsBaseCSharp;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Components.CameraBarcode.Dh.Bean;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.Components.CameraBarcode.Dh {
  public class DhBarcodeCameraControl : IBarcodeCameraControl {
    private readonly DhBarcodeCameraService _service = new DhBarcodeCameraService();

    /// <summary>
    /// 0 offline, 1 connected or reported online, 2 after a Scan has handed out a packet; other
    /// members only ever test for 0.
    /// </summary>
    private int _status = 0;
    /// <summary>
    /// Latest packet for Watch, refilled by each callback that carries barcodes.
    /// </summary>
    private PacketInfo _watchValue = new PacketInfo();


    private PacketInfo _info = new PacketInfo();
    private DateTime _lastScanTime = DateTime.MinValue;
    private readonly object _lock = new object();

    public bool Connect(string name) {
      if (_status != 0) {
        return false;
      }

      bool res = _service.ConnectCamera();
      if (res) {
        _status = 1;
        _service.OnScanCallBackEvent += ServiceOnOnScanCallBackEvent;
        _service.OnCameraDisconnectEvent += ServiceOnOnCameraDisconnectEvent;
      }

      return res;
    }

    private void ServiceOnOnCameraDisconnectEvent(object sender, CameraStatusArgs e) {
      // Following the service's online flag also turns a status of 2 back into 1.
      _status = e.IsOnline ? 1 : 0;
    }

    private void ServiceOnOnScanCallBackEvent(object sender, DhBarcodeCameraPackageInfo e) {
      if (e.OutputResult == 1) {
        Logger.LogInfo("CameraOnCodeHandle", "Received a barcode: " + string.Join(",", e.CodeList) + " - WLWH:" + e.Weight + "," + e.Length + "," + e.Width + "," + e.Height + "," + e.Volume);
      }

      if (_status == 0)return;
      
      List<string> lst = e.CodeList;
      if (lst != null && lst.Count > 0) {
        if (_watchValue == null) {
          _watchValue = new PacketInfo();
        }
        _watchValue.Barcode = string.Join(",", lst);
        _watchValue.BarcodeList = lst;
        _watchValue.ReceiveTime = e.ReceiveTime;
        _watchValue.ImageData1 = e.OriginalImage != null ? DhImageHelper.ToBitmapSource(e.OriginalImage) : null;
        _watchValue.ImageData2 = e.WaybillImage != null ? DhImageHelper.ToBitmapSource(e.WaybillImage) : null;
        if (e.AreaList != null) {
          _watchValue.Area = e.AreaList.Select(arr => arr.Select(p => new Point(p.X, p.Y)).ToArray()).ToList();
        }

        // Results with OutputResult 0 update the preview's codes and images only; they leave its
        // dimensions and the accumulated packet untouched.
        if (e.OutputResult == 0) return;
        _watchValue.Weight = e.Weight.ToString("F2");
        _watchValue.Length = e.Length.ToString("F2");
        _watchValue.Width = e.Width.ToString("F2");
        _watchValue.Height = e.Height.ToString("F2");
        _watchValue.Volume = e.Volume.ToString("F2");

        lock (_lock) {
          // Merges in arrival order without duplicates: holding [A] and receiving [B, A] gives [A,
          // B], and Barcode stays A, the first code merged since the last Scan.
          _info.BarcodeList = _info.BarcodeList.Concat(lst).Distinct().ToList();
          _info.Barcode = _info.BarcodeList[0];
          _info.ReceiveTime = e.ReceiveTime;
          if (e.OriginalImage != null) _info.ImageData1 = DhImageHelper.ToBitmapSource(e.OriginalImage);
          if (e.WaybillImage != null) _info.ImageData2 = DhImageHelper.ToBitmapSource(e.WaybillImage);
          _info.Weight = e.Weight.ToString("F2");
          _info.Length = e.Length.ToString("F2");
          _info.Width = e.Width.ToString("F2");
          _info.Height = e.Height.ToString("F2");
          _info.Volume = e.Volume.ToString("F2");
        }
      }
      else {
        // A callback with no barcodes clears the preview but keeps the accumulated packet.
        _watchValue = null;
      }
    }

    /// <summary>
    /// The camera program is restarted first; if that fails the current connection is left as it
    /// is. A camera already offline (status 0) has nothing to disconnect and is connected again.
    /// </summary>
    public bool Reconnect(string name) {
      bool res = _service.RestartCameraProgram(name);
      if (!res) return false;

      res = _status == 0 || Disconnect();
      return res && Connect(name);
    }

    public void Set(Dictionary<string, object> paramList) {
      if (paramList.ContainsKey("ConfigPath")) {
        _service.ConfigFile = paramList["ConfigPath"].ToString();
      }
    }

    public PacketInfo Scan() {
      // 输出结果
      if (_status == 0) {
        return null;
      }
      DateTime time = DateTime.Now;
      PacketInfo res;
      // Example: calls at 10.0 s and 10.3 s. The second returns null without moving _lastScanTime,
      // so a call at 10.6 s succeeds.
      if ((time - _lastScanTime).TotalSeconds < 0.5) { // 避免太快扫描两次，这种情况极可能是相同的条码
        return null;
      }
      _lastScanTime = time;
      _status = 2;
      lock (_lock) {
        // The appended token comes from the accumulated receive time, so the returned list holds
        // at least this one entry even when no callback arrived.
        _info.BarcodeList.Add("ID" +_info.ReceiveTime.ToString("yyyyMMddHHmmssfff") + "ID");
        res = new PacketInfo() {
          Barcode = _info.Barcode,
          BarcodeList = new List<string>(_info.BarcodeList),
          ReceiveTime = _info.ReceiveTime,
          ImageData1 = _info.ImageData1,
          ImageData2 = _info.ImageData2,
          Weight = _info.Weight,
          Length = _info.Length,
          Width = _info.Width,
          Height = _info.Height,
          Volume = _info.Volume,
        };
        _info = new PacketInfo();
      }

      return res;
    }

    public bool Disconnect() {
      // Disconnecting an offline camera returns false, which is why Reconnect checks the status
      // itself.
      if (_status == 0) {
        return false;
      }

      bool res = _service.DisconnectCamera();
      if (res) {
        _service.OnScanCallBackEvent -= ServiceOnOnScanCallBackEvent;
        _service.OnCameraDisconnectEvent -= ServiceOnOnCameraDisconnectEvent;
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
