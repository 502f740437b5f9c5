/*
 * Holds the volume camera's settings as public readonly fields, each an HkVolumeCameraParam with a
 * device-side name, a default value, an enable flag and a description. UpdateValue walks these
 * fields by reflection and finds every one whose Name equals the given name. It enables each match
 * and stores the new value converted to the type of the current value. Any parameter never named
 * in an UpdateValue call stays disabled with its default.
 */
using System;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace TorviTro.Scan.Components.CameraVolume.Hk.Bean {
  public class HkVolumeCameraParams {
    /// <summary>
    /// Matching is on each parameter's Name, not the field name, so RefreshCalibrationParam is
    /// found as "RefreshCalibParam" and EnableDrawArea as "EnableDrawAera". An unknown name changes
    /// nothing.
    /// </summary>
    public void UpdateValue(string name, object value) {
      var fields = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      foreach (var fieldInfo in fields) {
        if (fieldInfo.FieldType == typeof(HkVolumeCameraParam)) {
          var field = (HkVolumeCameraParam) fieldInfo.GetValue(this);
          if (field != null && field.Name.Equals(name)) {
            // Enable is set before conversion, so a failed conversion leaves the parameter enabled
            // with its old value. Examples: a long 60 for RgbExposure becomes int 60, a double 0.2
            // for RemoveCornerRatio becomes float 0.2, and a JArray for Calibration becomes int[].
            // A long outside int range makes Convert.ChangeType throw OverflowException.
            field.Enable = true;
            // Values from the stored JSON arrive as long, double or JArray, so each is stored as
            // the type of the parameter's default, which SetParams casts to.
            field.Value = field.Value == null || value == null ? value
              : field.Value is int[] ? JToken.FromObject(value).ToObject<int[]>()
              : Convert.ChangeType(value, field.Value.GetType(), CultureInfo.InvariantCulture);
            fieldInfo.SetValue(this, field);
          }
        }
      }
    }

    /// <summary>
    /// Every parameter starts disabled. The runtime type of its default (int, float, int[] or none)
    /// decides how UpdateValue converts new values.
    /// </summary>
    public readonly HkVolumeCameraParam RgbExposure = new HkVolumeCameraParam("RgbExposure", 50, false,
      "设置RGB曝光，设置原则是图像清晰，包裹不过曝");

    /// <summary>
    /// Four ints, per the description: top-left x and y, then bottom-right x and y in image
    /// coordinates. The default spans 340 by 100.
    /// </summary>
    public readonly HkVolumeCameraParam Calibration = new HkVolumeCameraParam("Calibration",
      new int[] {440, 200, 780, 300}, false,
      "标定称面，leftUpX图像左上角x坐标，leftUpY图像左上角y坐标,rightDownX右下角x坐标，rightDownY图像右下角y坐标");

    /// <summary>
    /// The default working area, 420 to 800 by 180 to 400, encloses the default Calibration
    /// rectangle.
    /// </summary>
    public readonly HkVolumeCameraParam CalibrationWorkingArea = new HkVolumeCameraParam("CalibrationWorkingArea",
      new int[] {420, 180, 800, 400}, false,
      "标定工作区域，leftUpX图像左上角x坐标，leftUpY图像左上角y坐标,rightDownX右下角x坐标，rightDownY图像右下角y坐标");

    /// <summary>
    /// There is no default, so whatever UpdateValue receives is stored unconverted.
    /// </summary>
    public readonly HkVolumeCameraParam RefreshCalibrationParam = new HkVolumeCameraParam("RefreshCalibParam", null,
      false, "更新标定参数，需确保称面无包裹，光照合适");

    public readonly
      HkVolumeCameraParam BackgroundDiff = new HkVolumeCameraParam("BackgroundDiff", 15, false, "设置薄件参数的背景差值，默认是20，尽量不低于15");

    public readonly HkVolumeCameraParam RgbMinHeight =
      new HkVolumeCameraParam("RgbMinHeight", 2, false, "设置薄件参数的最低高度，默认是1");

    public readonly HkVolumeCameraParam FixLength = new HkVolumeCameraParam("FixLength", 5, false, "设置长度补偿，可以是负数");

    public readonly HkVolumeCameraParam FixWidth = new HkVolumeCameraParam("FixWidth", 4, false, "用于设置宽度补偿，可以是负数");

    public readonly HkVolumeCameraParam FixHeight = new HkVolumeCameraParam("FixHeight", 3, false, "设置高度补偿，可以是负数");

    public readonly HkVolumeCameraParam FilterRadius =
      new HkVolumeCameraParam("FilterRadius", 15, false, "设置噪声滤除的Radius参数，默认是10");

    public readonly HkVolumeCameraParam
      FilterCntSize = new HkVolumeCameraParam("FilterCntSize", 300, false, "设置噪声滤除的CntSize参数，默认是500");

    public readonly HkVolumeCameraParam MinHeight = new HkVolumeCameraParam("MinHeight", 10, false, "设置噪声滤除的滤除高度");

    public readonly HkVolumeCameraParam
      ConfidenceHeight = new HkVolumeCameraParam("ConfidenceHeight", 15, false, "设置噪声滤除的可信高度");

    public readonly HkVolumeCameraParam MaxHeight = new HkVolumeCameraParam("MaxHeight", 900, false, "设置噪声滤除的最大高度");

    public readonly HkVolumeCameraParam EnableSafeArea =
      new HkVolumeCameraParam("EnableSafeArea", 1, false, "设置安全区域的只计算安全区域模式开启或者关闭，0关闭，1开启");

    public readonly HkVolumeCameraParam EnableExceptionMode =
      new HkVolumeCameraParam("EnableExceptionMode", 0, false, "设置安全区域的异物干扰报警模式开启或者关闭，0关闭，1开启");

    public readonly
      HkVolumeCameraParam MaxLength = new HkVolumeCameraParam("MaxLength", 1201, false, "设置安全区域的最大长度，默认是1200");

    public readonly
      HkVolumeCameraParam MaxWidth = new HkVolumeCameraParam("MaxWidth", 1001, false, "设置安全区域的最大宽度，默认是1000");

    public readonly HkVolumeCameraParam EnableRemoveCorner =
      new HkVolumeCameraParam("EnableRemoveCorner", 0, false, "设置去角参数中去角模式的开启或者关闭，0关闭，1开启");

    /// <summary>
    /// The float default makes UpdateValue convert incoming doubles to float, as it also does for
    /// MinPackageRatio and BigPackageRatio.
    /// </summary>
    public readonly HkVolumeCameraParam RemoveCornerRatio =
      new HkVolumeCameraParam("RemoveCornerRatio", .1f, false, "设置去角参数中去角比例");

    public readonly HkVolumeCameraParam
      EnableDrawArea = new HkVolumeCameraParam("EnableDrawAera", 0, false, "设置显示参数中工作区域蓝色框是否显示，0关闭，1开启");

    public readonly HkVolumeCameraParam
      EnableDrawLine = new HkVolumeCameraParam("EnableDrawLine", 0, false, "设置显示参数中测量结果红色框是否显示，0关闭，1开启");

    public readonly HkVolumeCameraParam LineWidth = new HkVolumeCameraParam("LineWidth", 5, false, "设置显示参数中测量结果红色框的线宽");

    public readonly HkVolumeCameraParam MinPackageRatio =
      new HkVolumeCameraParam("MinPackageRatio", .95f, false, "设置规则参数滤除中小包裹与蓝色框的交集");

    public readonly HkVolumeCameraParam
      BigPackageRatio = new HkVolumeCameraParam("BigPackageRatio", .8f, false, "设置规则参数滤除中大包裹与蓝色框的交集");

    public readonly HkVolumeCameraParam MinArea = new HkVolumeCameraParam("MinArea", 3600, false, "设置规则参数滤除中最小的包裹面积，默认是2500，不能小于400");

    public readonly HkVolumeCameraParam EnableTransparentMode =
      new HkVolumeCameraParam("EnableTransparentMode", 0, false, "设置透明件参数中透明增强模式是否开启，0关闭，1开启");

    public readonly HkVolumeCameraParam
      WhitePointThresh = new HkVolumeCameraParam("WhitePointThresh", 185, false, "设置透明件参数中透明光点阈值");

    public readonly HkVolumeCameraParam SpeedMode = new HkVolumeCameraParam("SpeedMode", 0, false, "设置高级参数中极速模式开启与关闭，0关闭，1开启");

    public readonly HkVolumeCameraParam EnableDepthEnhance =
      new HkVolumeCameraParam("EnableDepthEnhance", 1, false, "设置高级参数中背景深度增强模式开启与关闭，0关闭，1开启");

    public readonly HkVolumeCameraParam
      DeviceType = new HkVolumeCameraParam("DeviceType", 0, false, "设置高级参数中设备类型0表示快手，1表示天机");

    /// <summary>
    /// UpdateValue checks no ranges, such as the 0 to 850 stated here or the lower bound of 400 in
    /// MinArea's description.
    /// </summary>
    public readonly HkVolumeCameraParam StereoExposure =
      new HkVolumeCameraParam("StereoExposure", 350, false, "设置高级参数中双目曝光参数，范围0-850");

    public readonly HkVolumeCameraParam
      GrayValueThresh = new HkVolumeCameraParam("GrayValueThresh", 10, false, "设置高级参数中黑色包裹阈值");

    public readonly HkVolumeCameraParam ApiCallThresh = new HkVolumeCameraParam("ApiCallThresh", 15, false, "设置高级参数中接口计算循环");
  }

  /// <summary>
  /// One named setting: Name and Desc are fixed at construction, while UpdateValue changes Enable
  /// and Value.
  /// </summary>
  public class HkVolumeCameraParam {
    public string Name { get; }

    public string Desc { get; }

    public bool Enable { get; set; }

    public object Value { get; set; }

    public HkVolumeCameraParam(string name, object value, bool enable, string desc) {
      Name = name;
      Value = value;
      Enable = enable;
      Desc = desc;
    }
  }
}
