/*
 * Takes one packet per call from the shared image cache queue, saves a resized copy of its
 * ImageData1 to the local picture directory, and broadcasts the saved path. A packet is saved once
 * per Uuid, checked against a shared list of recently saved Uuids capped at 100. The file name is
 * either the joined barcodes plus the Uuid, or a configured rule whose tokens are filled from the
 * packet. After every call, even after an error, one extra packet is dropped when more than 15 are
 * queued, and the thread then sleeps for 15 ms.
 */
using System;
using System.Threading;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Common.Utils;
using TorviTroCommon.Common.Log;
using TorviTroCommon.Common.Threads;
using TorviTroCommon.Common.Utils;

namespace TorviTro.Scan.Task
{
    public class ImageTask : ServiceTaskAdapter
    {
        public const string TaskName = "ImageTask";

        public override void ExecuteTask()
        {
            try
            {
                if (ScanWorkingParam.ImageCacheQueue.Count > 0)
                {
                    Logger.LogInfo(TaskName, "出队列之前图片数量 " + ScanWorkingParam.ImageCacheQueue.Count);
                    // The packet is dequeued before any check, so a packet that is skipped or
                    // fails below is not retried.
                    PacketInfo packetInfo = ScanWorkingParam.ImageCacheQueue.Dequeue();
                    Logger.LogInfo(TaskName, "出队列之后图片数量 " + ScanWorkingParam.ImageCacheQueue.Count);
                    // Barcodes are joined with commas, e.g. ["A1","B2"] becomes "A1,B2"; this
                    // value is used for the log and for the default name.
                    string realBarcode = string.Join(",", packetInfo.BarcodeList);

                    Logger.LogInfo(TaskName, "出队列之后对应的条码 " + realBarcode);
                    //防止同一条码的图片被重复保存(正常不会出现这种情况，就是防止被重复发送图片后保存重复图片)
                    if (packetInfo.Uuid.Length > 10 &&
                        !ScanWorkingParam.SavedBarcodeList.Contains(packetInfo.Uuid))
                    {
                        // Packets whose Uuid has 10 characters or fewer never reach this point and
                        // are not saved. With barcodes "A1,B2" and Uuid u, the default name is
                        // "A1,B2_u.jpg".
                        var imageName = realBarcode + "_" + packetInfo.Uuid + ".jpg";
                        // 图像名称规则
                        var nameRule = ScanConfigParam.ImageNameRule;
                        if (nameRule != null)
                        {
                            // The rule replaces the default name entirely, so it must carry its
                            // own extension; tokens are substituted in the order listed below.
                            imageName = nameRule;
                            imageName = StrUtil.Replace(imageName, "plat", ScanConfigParam.PlatId);
                            imageName = StrUtil.Replace(imageName, "barcode", packetInfo.Barcode);
                            imageName = StrUtil.Replace(imageName, "list", string.Join(",", packetInfo.BarcodeList));
                            imageName = StrUtil.Replace(imageName, "random", new Random().Next(1000, 10000).ToString());
                            imageName = StrUtil.Replace(imageName, "uuid", packetInfo.Uuid);
                            imageName = StrUtil.Replace(imageName, "yyyy", packetInfo.ReceiveTime.Year.ToString());
                            imageName = StrUtil.Replace(imageName, "MM", packetInfo.ReceiveTime.Month.ToString("D2"));
                            imageName = StrUtil.Replace(imageName, "dd", packetInfo.ReceiveTime.Day.ToString("D2"));
                            imageName = StrUtil.Replace(imageName, "HH", packetInfo.ReceiveTime.Hour.ToString("D2"));
                            imageName = StrUtil.Replace(imageName, "mm", packetInfo.ReceiveTime.Minute.ToString("D2"));
                            imageName = StrUtil.Replace(imageName, "ss", packetInfo.ReceiveTime.Second.ToString("D2"));
                            // SSS is replaced before S so that three S characters become the
                            // padded milliseconds, e.g. 7 ms gives "007", while a lone S gives
                            // "7".
                            imageName = StrUtil.Replace(imageName, "SSS", packetInfo.ReceiveTime.Millisecond.ToString("D3"));
                            imageName = StrUtil.Replace(imageName, "S", packetInfo.ReceiveTime.Millisecond.ToString("D1"));
                        }

                        // This is plain concatenation, so LocalPicDir needs a trailing separator
                        // for the file to land inside that directory.
                        var imageFullName =ScanConfigParam.LocalPicDir + imageName;

                        // DISPLAY
                        // The saved file is the resized copy, not the original capture.
                        var image = ImageUtil.ResizeBitmapSource(packetInfo.ImageData1, 1024, 682);
                        if (image == null)
                        {
                            Logger.LogError(TaskName, "Image is null " + imageFullName);
                            // Returning here skips recording the Uuid, so the same Uuid can still
                            // be saved if it arrives again.
                            return;
                        }

                        ImageUtil.Save(image, imageFullName);
                        
                        Broadcast.PushBroadcast(BroadcastTool.UpdateImageEvent, imageFullName);

                        if (packetInfo.ImageData1 != null)
                        {
                            // Drops the packet's reference to the captured image data once the
                            // resized copy has been written.
                            packetInfo.ImageData1 = null;
                        }

                        if (ScanWorkingParam.SavedBarcodeList.Count >= 100)
                        {
                            // Removing the oldest entry keeps this list from growing past 100
                            // here; a Uuid that has left this window can be saved again.
                            ScanWorkingParam.SavedBarcodeList.RemoveAt(0);
                        }

                        ScanWorkingParam.SavedBarcodeList.Add(packetInfo.Uuid);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and the packet dequeued above is lost.
                Logger.LogError(TaskName, "【ExecuteTask】： Catch an exception： " + e.Message);
            }
            finally
            {
                if (ScanWorkingParam.ImageCacheQueue.Count > 15)
                {
                    // Drops one queued packet without saving it when more than 15 are waiting;
                    // this also runs after the early return and after an exception.
                    ScanWorkingParam.ImageCacheQueue.Dequeue();
                }
                Thread.Sleep(15);
            }
        }

        public override int CleanTask()
        {
            return 0;
        }
        public override string GetTaskName()
        {
            return TaskName;
        }

        /// <summary>
        /// The argument is ignored; GetTaskName always returns TaskName.
        /// </summary>
        public override void SetTaskName(string taskName)
        {

        }

    }
}
