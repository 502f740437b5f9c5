/*
 * Uploads saved pictures from the local picture directory and deletes the ones the upload service
 * reports as sent. Each call first records the file count. If uploading is enabled and the user is
 * logged in, it then deletes oversized files, keeps at most the first 100 of the rest, groups them
 * by a remote path built from the configured template, and uploads each group in one batch. Files
 * older than three days are then purged, up to 1000 per call. In free-upload mode the machine may
 * then shut down, and every call ends with a five-second sleep.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Common.Utils;
using TorviTroCommon.Common.Log;
using TorviTroCommon.Common.Threads;

namespace TorviTro.Scan.Task
{
    public class UploadTask : ServiceTaskAdapter
    {
        public const string TaskName = "UploadTask";

        private readonly object _lock = new object();

        public override void ExecuteTask()
        {
            try
            {
                var dirInfo = new DirectoryInfo(ScanConfigParam.LocalPicDir);
                var files = dirInfo.GetFiles();
                // The count is published before the enable and login checks, so it stays current
                // even when nothing is uploaded.
                ScanWorkingParam.PicCount = files.Length;
                if (!ScanConfigParam.IsImageUpload || !ScanWorkingParam.IsLoggedIn)
                {
                    return;
                }

                // 兼容旧版本, 是否过了2分钟,不考虑那么复杂, 没有返回结果就不传了
                if (ScanConfigParam.IsUploadByFree)
                {
                    //只要在误差内即可
                    if ((DateTime.Now - ScanWorkingParam.LastRequestTime).TotalMinutes < 2)
                    {
                        // In free-upload mode nothing is uploaded until two minutes have passed
                        // since LastRequestTime; e.g. after 1.5 minutes the call returns here.
                        return;
                    }     
                }
                
                List<FileInfo> fileInfos = new List<FileInfo>();
                // 过滤 5MB 以内的文件
                foreach (var file in files)
                {
                    // This uses integer division: 4990 KB is 5,109,760 bytes, so any file of that
                    // size or larger is deleted here without being uploaded.
                    long size = file.Length / 1024; // Bytes to KB
                    if (size >= 4990)
                    {
                        // 排除 >= 5 m 图片
                        File.Delete(file.FullName);
                        continue;
                    }
                    fileInfos.Add(file);
                }
                
                // 每次最多上传 100 个文件
                fileInfos = fileInfos.Take(100).ToList();

                // 按规则分组批量上传
                UploadFiles(fileInfos);

                // 清理超过 3 天的图片
                CleanPic(ScanConfigParam.LocalPicDir, 1000, 4320);
                
                // The shutdown follows a single pass, regardless of how many uploads failed.
                if (ScanConfigParam.IsUploadByFree && ScanConfigParam.IsShutdownAfterUploaded)
                {
                    SystemUtil.ShutDown();
                }
            }
            catch (Exception e)
            {
                Logger.LogError(TaskName, "【ExecuteTask】： Catch an exception： " + e.Message);
            }
            finally
            {
                Thread.Sleep(5000);
            }

        }

        /// <summary>
        /// Groups files by the remote path built from the rule so each folder gets one batch; the
        /// upload service returns the files that failed, and only the rest are deleted.
        /// </summary>
        private void UploadFiles(List<FileInfo> files)
        {
            // An empty list makes no upload call.
            if (files == null || files.Count == 0) return;

            // 按 path 规则进行归类：相同 path 的文件归为一类批量上传
            var grouped = files.GroupBy(file =>
                    {
                        // 计算当前文件所属的 path
                        var path = ScanConfigParam.Ftp.PicBasePath;
                        path = StrUtil.Replace(path, "plat", ScanConfigParam.PlatId);
                        // Tokens prefixed with c come from the file's creation time, e.g. creation
                        // month 3 gives "03" for cMM.
                        path = StrUtil.Replace(path, "cyyyy", file.CreationTime.Year.ToString());
                        path = StrUtil.Replace(path, "cMM", file.CreationTime.Month.ToString("D2"));
                        path = StrUtil.Replace(path, "cdd", file.CreationTime.Day.ToString("D2"));
                        path = StrUtil.Replace(path, "cHH", file.CreationTime.Hour.ToString("D2"));
                        
                        // 从文件名中尝试找一个有规律的日期时间
                        var (uuid, barcode) = StrUtil.SplitBarcode(file.Name); // 解析文件名
                        // "i" tokens use a date found in the barcode part of the name, falling
                        // back to creation time; a name with no barcode part leaves them unreplaced
                        // in the path.
                        if (!string.IsNullOrEmpty(barcode))
                        {
                            // The uuid part of the split name is unused; only the barcode part is
                            // searched for a date.
                            var date = StrUtil.FoundDateTime(barcode, file.CreationTime); // 替换年月日时
                            path = StrUtil.Replace(path, "iyyyy", date.Year.ToString());
                            path = StrUtil.Replace(path, "iMM", date.Month.ToString("D2"));
                            path = StrUtil.Replace(path, "idd", date.Day.ToString("D2"));
                            path = StrUtil.Replace(path, "iHH", date.Hour.ToString("D2"));
                        }
                        
                        // Files whose template resolves to the same string share one group and one
                        // upload call.
                        return path;
                    });

            foreach (var group in grouped)
            {
                string path = group.Key;
                List<string> filePaths = group.Select(f => f.FullName).ToList();
                Logger.LogDebug("Upload", $"准备批量上传到：{path}, 文件数: {filePaths.Count}");
                
                // The service returns the paths that failed; a null result deletes nothing, so
                // every file in the group stays for a later call.
                var failedFiles = ServicesTool.UploadService.Upload(filePaths, path);
                if (failedFiles != null)
                {
                    foreach (var uploadedSuccessFile in filePaths.Except(failedFiles))
                    { 
                        try
                        {
                            File.Delete(uploadedSuccessFile);
                        }
                        catch (Exception ex)
                        {
                            // A file that cannot be deleted is logged and left in place, so a
                            // later call may upload it again.
                            Logger.LogError("Upload", "删除文件失败: " + uploadedSuccessFile + ", 错误: " + ex.Message);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Collects at most deleteCount files older than saveMinutes, then deletes them; the caller
        /// passes 1000 and 4320 minutes, which is three days.
        /// </summary>
        private void CleanPic(string dir, int deleteCount, int saveMinutes)
        {
            // The lock belongs to this instance, so it only serialises CleanPic calls made on this
            // task object.
            lock (_lock)
            {
                try
                {
                    if (!Directory.Exists(dir))
                    {
                        return;
                    }

                    DirectoryInfo directoryInfo = new DirectoryInfo(dir);

                    List<string> fileInfos = new List<string>();

                    int count = 0;

                    foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                    {
                        if ((DateTime.Now - fileInfo.CreationTime).TotalMinutes > saveMinutes)
                        {
                            count++;
                            // The file that trips the limit is counted but not added, so with
                            // deleteCount 1000 the 1001st old file ends the scan.
                            if (count > deleteCount)
                            {
                                break;
                            }

                            fileInfos.Add(fileInfo.FullName);
                        }
                    }

                    foreach (string file in fileInfos)
                    {
                        // An exception from any delete stops the remaining deletions and is logged
                        // in full below.
                        File.Delete(file);
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError("CleanPic", e.ToString());
                }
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

        public override void SetTaskName(string taskName)
        {

        }
    }
}
