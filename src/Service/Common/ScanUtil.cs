/*
 * Static helpers for the scan flow. The parameter getters read JSON dictionaries from
 * ScanConfigParam and write defaults back when the setting is empty. The limit checks and
 * adjusters parse range strings from config. GetWeight and GetVolume pull readings from the weight
 * and volume services, reject unusable ones, and report each rejection through a (code, message)
 * callback. SendMessage sends a request and records it in ScanWorkingParam, whose history
 * CheckBarcodeIsRequested and GetWeight read. The Create helpers build packets and sort records.
 */
using Newtonsoft.Json;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Common.Message;
using TorviTroCommon.Common.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TorviTro.Scan.Service.Common
{
    public class ScanUtil
    {
        /// <summary>
        /// 条码参数项
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, object> GetBarcodeParams()
        {
            // When the setting is empty, a default with Port 2000 is written back as JSON, so
            // later calls read it from config. Bad JSON is logged and yields an empty dictionary,
            // never null.
            Dictionary<string, object> keyValuePairs = null;
            try
            {
                if (string.IsNullOrEmpty(ScanConfigParam.DeviceBarcodeParams))
                {
                    keyValuePairs = new Dictionary<string, object>()
                    {
                        {"Port", 2000}
                    };
                    ScanConfigParam.DeviceBarcodeParams = JsonConvert.SerializeObject(keyValuePairs);
                }
                else
                {
                    keyValuePairs = JsonConvert.DeserializeObject<Dictionary<string, object>>(ScanConfigParam.DeviceBarcodeParams);
                }

            }
            catch (Exception e)
            {
                Logger.LogError("GetBarcodeParams", "Catch an exception: " + e.Message);
            }
            if (keyValuePairs == null) keyValuePairs = new Dictionary<string, object>();
            return keyValuePairs;
        }

        /// <summary>
        /// 称重参数项
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, object> GetScaleParams()
        {
            // Same pattern as the barcode parameters, but with serial-scale defaults. Values read
            // back from stored JSON arrive as Newtonsoft's long, double or bool, which is why
            // DfWeightScaleControl converts most of them.
            Dictionary<string, object> keyValuePairs = null;
            // 参数项设计
            // key: PortName, BaudRate, DataBit, AutoConnect, End, Reverse
            try
            {
                if (string.IsNullOrEmpty(ScanConfigParam.DeviceWeightParams))
                {
                    keyValuePairs = new Dictionary<string, object>()
                    {
                        {"PortName", "COM1"},
                        {"BaudRate", 9600},
                        {"DataBit", 8},
                        {"AutoConnect", true},
                        {"End", "+"},
                        {"Reverse", false},
                        {"WaitTime", 30}
                    };

                    ScanConfigParam.DeviceWeightParams = JsonConvert.SerializeObject(keyValuePairs);
                }
                else
                {
                    keyValuePairs =
                        JsonConvert.DeserializeObject<Dictionary<string, object>>(
                            ScanConfigParam.DeviceWeightParams);
                }

            }
            catch (Exception e)
            {
                Logger.LogError("GetScaleParams", "Catch an exception: " + e.Message);
            }
            if (keyValuePairs == null) keyValuePairs = new Dictionary<string, object>();
            // StabilityCount and Threshold are never stored in this JSON; they are added on every
            // call from separate settings.
            keyValuePairs.Add("StabilityCount", ScanConfigParam.SameWeightCount);
            keyValuePairs.Add("Threshold", ScanConfigParam.SameWeightErrorCompensation);
            return keyValuePairs;
        }

        /// <summary>
        /// 体积参数项
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, object> GetVolumeParams()
        {
            // The default here is an empty dictionary, stored as "{}".
            Dictionary<string, object> keyValuePairs = null;
            try
            {
                if (string.IsNullOrEmpty(ScanConfigParam.DeviceVolumeParams))
                {
                    keyValuePairs = new Dictionary<string, object>();

                    ScanConfigParam.DeviceVolumeParams = JsonConvert.SerializeObject(keyValuePairs);
                }
                else
                {
                    keyValuePairs =
                        JsonConvert.DeserializeObject<Dictionary<string, object>>(
                            ScanConfigParam.DeviceVolumeParams);
                }

            }
            catch (Exception e)
            {
                Logger.LogError("GetVolumeParams", "Catch an exception: " + e.Message);
            }
            if (keyValuePairs == null) keyValuePairs = new Dictionary<string, object>();
            return keyValuePairs;
        }

        /// <summary>
        /// FTP参数配置
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, object> GetFtpParams()
        {
            // Built fresh on each call from the FTP settings, with no fallback values.
            var f = ScanConfigParam.Ftp;
            return new Dictionary<string, object>
            {
                {"host", f.FtpHost},
                {"port", f.FtpPort},
                {"username", f.FtpUser},
                {"password", f.FtpPwd},
                {"remotePath", f.PicBasePath}
            };
        }

        /// <summary>
        /// Fills sizes from a comma list, copied as text without parsing. An empty setting gives
        /// all "0". "10" gives 10 everywhere, including volume. "10,500" gives length, width and
        /// height 10 with volume 500. "10,20,30" gives those sizes with volume "0". With four or
        /// more entries, the first four are used.
        /// </summary>
        public static void DoVolumeDefaultValue(PacketInfo barcodeInfo)
        {
            string defaultValue = ScanConfigParam.DefaultVolumeValue;
            if (string.IsNullOrEmpty(defaultValue))
            {
                barcodeInfo.Length = "0";
                barcodeInfo.Width = "0";
                barcodeInfo.Height = "0";
                barcodeInfo.Volume = "0";
            }
            else
            {
                var splits = defaultValue.Split(",");
                if (splits.Length == 1)
                {
                    barcodeInfo.Length = splits[0];
                    barcodeInfo.Width = splits[0];
                    barcodeInfo.Height = splits[0];
                    barcodeInfo.Volume = splits[0];
                }
                else if (splits.Length == 2)
                {
                    barcodeInfo.Length = splits[0];
                    barcodeInfo.Width = splits[0];
                    barcodeInfo.Height = splits[0];
                    barcodeInfo.Volume = splits[1];
                }
                else if (splits.Length == 3)
                {
                    barcodeInfo.Length = splits[0];
                    barcodeInfo.Width = splits[1];
                    barcodeInfo.Height = splits[2];
                    barcodeInfo.Volume = "0";
                }
                else
                {
                    barcodeInfo.Length = splits[0];
                    barcodeInfo.Width = splits[1];
                    barcodeInfo.Height = splits[2];
                    barcodeInfo.Volume = splits[3];
                }
            }
        }

        /// <summary>
        /// 当前条码是否重复扫描
        /// </summary>
        /// <param name="barcodeList"></param>
        /// <returns></returns>
        public static bool CheckBarcodeIsRequested(List<string> barcodeList)
        {
            // 排序去重 方便比较判断
            List<string> curList = barcodeList.Distinct().ToList();
            curList.Sort();

            // Returns false as soon as any stored entry, split on commas, contains the current set
            // or is contained by it; returns true only when no entry matches. Example: current
            // {A,B} against stored "A,B,C" gives {C} one way and nothing the other way, so it
            // counts as a repeat.
            foreach (var tempBarcode in ScanWorkingParam.LastRequestBarcode)
            {
                List<string> tempList = tempBarcode.Split(",").Distinct().ToList();
                tempList.Sort();

                var isSame = !tempList.Except(curList).Any();
                var isSame2 = !curList.Except(tempList).Any();
                if (isSame || isSame2)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 重量是否超出限制
        /// </summary>
        /// <param name="weight"></param>
        /// <returns>大于0表示不符合；0表示符合</returns>
        public static int CheckWeightLimits(double weight)
        {
            if (!string.IsNullOrWhiteSpace(ScanConfigParam.WeightLimits) && ScanConfigParam.WeightLimits.Contains("-"))
            {
                var limitSp = ScanConfigParam.WeightLimits.Split("-");
                if (weight < Convert.ToDouble(limitSp[0]))
                {
                    return 1;
                }
                else if (weight > Convert.ToDouble(limitSp[1]))
                {
                    return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// 重量限制处理，满足条件后保持在范围内
        /// </summary>
        /// <param name="weight"></param>
        /// <returns></returns>
        public static double AdjustWeightWithinLimits(double weight)
        {
            if (!string.IsNullOrWhiteSpace(ScanConfigParam.WeightLimits) && ScanConfigParam.WeightLimits.Contains("-"))
            {
                var limitSp = ScanConfigParam.WeightLimits.Split('-');
                if (limitSp.Length == 2 && double.TryParse(limitSp[0], out double minWeight))
                {
                    if (weight < minWeight)
                    {
                        return minWeight;
                    }
                }
            }
            return weight;
        }

        /// <summary>
        /// 尺寸/体积是否超出限制
        /// </summary>
        /// <param name="length"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="volume"></param>
        /// <returns>大于0表示不符合；0表示符合</returns>
        public static int CheckVolumeOrSizeLimits(double length, double width, double height, double volume)
        {
            if (string.IsNullOrWhiteSpace(ScanConfigParam.VolumeLimits)) return 0;
            var limitSp = ScanConfigParam.VolumeLimits.Split(',');
            if (limitSp.Length == 1 && limitSp[0].Contains("-"))
            {
                var sp = limitSp[0].Split('-');
                if (sp.Length == 2 && double.TryParse(sp[0], out double start) && double.TryParse(sp[1], out double end))
                {
                    if (volume < start)
                    {
                        return 1;
                    }
                    else if (volume > end)
                    {
                        return 2;
                    }
                }
            }
            else if (limitSp.Length == 3)
            {
                var values = new[] { length, width, height };
                for (var i = 0; i < 3; i++)
                {
                    var sp = limitSp[i].Split('-');
                    if (sp.Length == 2 && double.TryParse(sp[0], out double start) && double.TryParse(sp[1], out double end))
                    {
                        if (values[i] < start)
                        {
                            return 1;
                        }
                        else if (values[i] > end)
                        {
                            return 2;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 尺寸限制处理，大于的不做限制，小于且大于默认值做处理
        /// </summary>
        /// <param name="length"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void AdjustSizeWithinLimits(ref double length, ref double width, ref double height)
        {
            if (string.IsNullOrWhiteSpace(ScanConfigParam.VolumeLimits)) return;
            var limitSp = ScanConfigParam.VolumeLimits.Split(',');
            if (limitSp.Length == 3)
            {
                var values = new[] { length, width, height };
                for (var i = 0; i < 3; i++)
                {
                    var sp = limitSp[i].Split('-');
                    if (sp.Length == 2 && double.TryParse(sp[0], out double start) && double.TryParse(sp[1], out double end))
                    {
                        if (values[i] < start)
                        {
                            values[i] = start;
                        }
                    }
                }
                length = values[0];
                width = values[1];
                height = values[2];
            }
        }

        /// <summary>
        /// With a Local scale, returns true without touching info.Weight. Otherwise it rejects
        /// readings in this order: code 1 for no packet, code 2 below SameWeightErrorCompensation,
        /// code 4 outside WeightLimits, code 3 for the same text as the last sent weight. Only a
        /// reading that passes all four is copied into info.
        /// </summary>
        public static bool GetWeight(PacketInfo info, Action<int, string> func)
        {
            if (ScanConfigParam.WeightDeviceType == WeightDeviceTypeEnum.Local)
            {
                return true;
            }

            var weightInfo = ServicesTool.WeightService.ScanPacket();

            if (weightInfo == null)
            {
                func?.Invoke(1, "暂无重量信息");
                return false;
            }
            else
            {
                double weight = Convert.ToDouble(weightInfo.Weight);
                if (weight < ScanConfigParam.SameWeightErrorCompensation)
                {
                    func?.Invoke(2, "重量过小：" + weightInfo.Weight);
                    return false;
                }

                var weightLimit = CheckWeightLimits(weight);
                if (weightLimit != 0)
                {
                    func?.Invoke(4, "重量超出限制：" + weightInfo.Weight);
                    return false;
                }

                // The comparison is on text, so "1.230" and "1.23" count as different. A Df scale
                // holding one stable packet across Scan calls returns the same text and is
                // rejected here.
                if (ScanWorkingParam.LastRequestWeight == weightInfo.Weight)
                {
                    func?.Invoke(3, "重量与上一个相同: " + weightInfo.Weight);
                    return false;
                }
                else
                {
                    info.Weight = weightInfo.Weight;
                    return true;
                }
            }
        }

        /// <summary>
        /// Reads up to SameVolumeCount packets. A null packet ends at once with code 1. A volume
        /// below SameVolumeErrorCompensation retries after 100 ms with code 2, and a limit failure
        /// retries immediately with code 4; both end with code 3 once the attempts are used up.
        /// Example with count 3: two small readings then a good one give callbacks 2, 2, then true.
        /// A count of zero or less skips the loop and returns false with no callback.
        /// </summary>
        public static bool GetVolume(PacketInfo info, Action<int, string> func)
        {
            if (ScanConfigParam.VolumeDeviceType == VolumeDeviceTypeEnum.Local)
            {
                return true;
            }

            int times = 0;
            var sameVolumeCount = ScanConfigParam.SameVolumeCount;
            while (times < sameVolumeCount)
            {
                var volumeInfo = ServicesTool.VolumeService.ScanPacket();

                if (volumeInfo == null)
                {
                    func?.Invoke(1, "暂无体积信息");
                    return false;
                }

                double volume = Convert.ToDouble(volumeInfo.Volume);

                if (volume < ScanConfigParam.SameVolumeErrorCompensation)
                {
                    times++;
                    if (times >= sameVolumeCount)
                    {
                        func?.Invoke(3, "识别结束，无体积信息");
                        return false;
                    }
                    else
                    {
                        func?.Invoke(2, "准备再次获取体积信息:" + times);
                        Thread.Sleep(100);
                        continue;
                    }
                }

                // Limits are checked against this reading's sizes and volume.
                var volumeLimit = CheckVolumeOrSizeLimits(Convert.ToDouble(volumeInfo.Length), Convert.ToDouble(volumeInfo.Width), Convert.ToDouble(volumeInfo.Height), volume);
                if (volumeLimit != 0)
                {
                    times++;
                    if (times >= sameVolumeCount)
                    {
                        func?.Invoke(3, "识别结束，无体积信息");
                        return false;
                    }
                    else
                    {
                        func?.Invoke(4, "准备再次获取体积信息：" + volume);
                        continue;
                    }

                }

                #region 记录测量信息

                info.Length = volumeInfo.Length;
                info.Width = volumeInfo.Width;
                info.Height = volumeInfo.Height;
                info.Volume = volumeInfo.Volume;
                // ??= keeps an image already on the packet and fills it from the reading only when
                // it is null.
                info.ImageData1 ??= volumeInfo.ImageData1;
                return true;
                #endregion
            }

            return false;
        }

        /// <summary>
        /// Sends first, then records the request. The barcode joins the repeat history read by
        /// CheckBarcodeIsRequested, the weight becomes the value GetWeight compares against, the
        /// packet joins the recent list, and packets carrying an image are queued for the image
        /// cache.
        /// </summary>
        public static void SendMessage(PacketInfo barcodeInfo, string scanType, int limit = 1000)
        {
            ScanServerMsgSender.SendBarcodeRequest(barcodeInfo, scanType, limit);
            ScanWorkingParam.LastRequestBarcode.Add(barcodeInfo.Barcode);

            // Removes one entry per call, which keeps the history at RepeatScanNum entries as long
            // as it was within that limit before.
            if (ScanWorkingParam.LastRequestBarcode.Count > ScanConfigParam.RepeatScanNum)
            {
                ScanWorkingParam.LastRequestBarcode.RemoveAt(0);
            }

            ScanWorkingParam.IsRequestStatus = true;
            ScanWorkingParam.LastRequestWeight = barcodeInfo.Weight;
            ScanWorkingParam.LastRequestTime = DateTime.Now;

            // Checking before adding holds the recent list at 100 entries.
            if (ScanWorkingParam.ScannedInfos.Count >= 100)
            {
                ScanWorkingParam.ScannedInfos.RemoveAt(0);
            }

            ScanWorkingParam.ScannedInfos.Add(barcodeInfo);

            if (barcodeInfo.ImageData1 != null)
            {
                ScanWorkingParam.ImageCacheQueue.Enqueue(barcodeInfo);
            }
        }

        /// <summary>
        /// BarcodeList is cleared before adding, so it holds exactly this barcode whatever the
        /// constructor put in it.
        /// </summary>
        public static PacketInfo CreatePacketInfo(string barcode)
        {
            PacketInfo barcodeInfo = new PacketInfo
            {
                Barcode = barcode
            };
            barcodeInfo.BarcodeList.Clear();
            barcodeInfo.BarcodeList.Add(barcode);
            barcodeInfo.ReceiveTime = DateTime.Now;
            return barcodeInfo;
        }

        /// <summary>
        /// Weight is copied only when weight is enabled, and sizes and volume only when volume is
        /// enabled; other fields keep SortInfo's defaults.
        /// </summary>
        public static SortInfo CreateSortInfo(PacketInfo barcodeInfo)
        {
            SortInfo sortInfo = new SortInfo
            {
                Barcode = barcodeInfo.Barcode,
            };

            if (ScanConfigParam.IsWeightEnable)
            {
                sortInfo.Weight = barcodeInfo.Weight;
            }

            if (ScanConfigParam.IsVolumeEnable)
            {
                sortInfo.Length = barcodeInfo.Length;
                sortInfo.Width = barcodeInfo.Width;
                sortInfo.Height = barcodeInfo.Height;
                sortInfo.Volume = barcodeInfo.Volume;
            }

            return sortInfo;
        }
    }
}
