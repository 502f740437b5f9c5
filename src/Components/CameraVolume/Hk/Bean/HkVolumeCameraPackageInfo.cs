/*
 * Carries one volume-camera result: length, width and height as floats, receive time, an error
 * code and message, a file name and path, an image, two type codes and an int array of points.
 */
using System;
using System.Drawing;

namespace TorviTro.Scan.Components.CameraVolume.Hk.Bean {
  public class HkVolumeCameraPackageInfo {
    public float Length { get; set; }

    public float Width { get; set; }

    public float Height { get; set; }

    public DateTime ReceiveTime;

    public int ErrorCode { get; set; }

    public string ErrorMsg { get; set; }

    public string FileName { get; set; }
    
    public string FilePath { get; set; }
 
    public Image ImageData { get; set; }

    public int ScanType { get; set; }

    public int PackageType { get; set; }

    public int[] Points { get; set; }
  }
}
