/*
 * Implements the barcode-camera interface without hardware. Every connection call succeeds and
 * status is always 1. Scan and Watch both build a new packet holding one fixed twelve-digit
 * barcode and the current time.
 */
using System;
using System.Collections.Generic;

namespace TorviTro.Scan.Components.CameraBarcode.Local {
  class LocalBarcodeCameraControl : IBarcodeCameraControl {
    public bool Connect(string name) {
      return true;
    }

    public bool Reconnect(string name) {
      return true;
    }

    public void Set(Dictionary<string, object> paramList) {
      
    }

    public Common.Bean.PacketInfo Scan() {
      return Watch();
    }

    public bool Disconnect() {
      return true;
    }

    public string[] GetDeviceNames() {
      return null;
    }

    public int GetStatus() {
      return 1;
    }

    public Common.Bean.PacketInfo Watch() {
      Common.Bean.PacketInfo res = new Common.Bean.PacketInfo();
      res.Barcode = "000000000000";
      res.BarcodeList.Add("000000000000");
      res.ReceiveTime = DateTime.Now;
      return res;
    }
  }
}
