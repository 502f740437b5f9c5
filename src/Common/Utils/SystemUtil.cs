/*
 * OS-level helpers: look up a drive by letter, power the machine off through cmd, relaunch the
 * running executable, and pin the process or the calling thread to CPU cores by bitmask.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.Common.Utils
{
    public class SystemUtil
    {
        /// <summary>
        /// 获取硬盘信息(盘符，如 C)
        /// </summary>
        /// <param name="diskName"></param>
        /// <returns></returns>
        public static DriveInfo GetHardDiskInfo(string diskName)
        {
            try
            {
                // "C" becomes "C:\", matching the form of DriveInfo.Name. The comparison is exact
                // and case-sensitive.
                diskName += @":\";
                var drives = DriveInfo.GetDrives();
                foreach (var drive in drives)
                {
                    if (drive.Name == diskName)
                        return drive;
                }

                // Returns null when no drive has that name. Enumeration errors are logged and also
                // give null.
                return null;
            }
            catch(Exception e)
            {
                Logger.LogError("GetHardDiskSpace", "Catch an exception:" + e.Message);
                return null;
            }
        }

        public static void ShutDown()
        {
            Process p = new Process();
            //设置用于启动的应用程序的属性
            p.StartInfo.FileName = @"cmd.exe";
            // 是否使用操作系统外壳程序启动进程
            p.StartInfo.UseShellExecute = false;
            //是否重定向（即输入）来自应用程序
            p.StartInfo.RedirectStandardInput = true;
            //是否写入 Process.StandardOutput 
            p.StartInfo.RedirectStandardOutput = true;
            //是否写入 Process.StandardError 
            p.StartInfo.RedirectStandardError = true;
            //启动进程窗口是否在新窗口中启动 
            p.StartInfo.CreateNoWindow = true;

            //启动命令行
            p.Start();
            // cmd reads these lines from the redirected standard input. "-s -t 3" schedules
            // power-off after three seconds.
            p.StandardInput.WriteLine("shutdown -s -t 3");  //三秒后关机 
            // Without "exit", cmd would keep waiting for input and WaitForExit would not return.
            p.StandardInput.WriteLine("exit");
            p.WaitForExit();
            p.Close();
        }

        public static void RestartProgram(UserControl control)
        {
            string exeName = Process.GetCurrentProcess().MainModule?.FileName;
            if (exeName != null)
            {
                // The new instance starts before this one closes, so two run briefly.
                Process.Start(exeName);
            }
            // With no control, the process ends at once with code 0. Otherwise only the window
            // hosting the control is closed.
            if (control == null)
            {
                Environment.Exit(0);
            }
            else
            {
                var mainWindow = Window.GetWindow(control);
                mainWindow?.Close();
            }
        }

        public static void SetProcessAffinity(int coreMask)
        {
            // Bit n set allows core n. For example, 5 (binary 0101) allows cores 0 and 2.
            Process.GetCurrentProcess().ProcessorAffinity = (IntPtr) coreMask;
        }

        /// <summary>
        /// ProcessThread.Id holds OS thread ids, which differ from managed thread ids, hence the
        /// native call.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        public static void SetThreadAffinity(int coreMask)
        {
            // The entry of the process thread list whose id is the calling OS thread's.
            var threadId = GetCurrentThreadId();
            // The mask means the same as in SetProcessAffinity. First throws
            // InvalidOperationException if no thread entry matches.
            Process.GetCurrentProcess().Threads.Cast<ProcessThread>().First(t => t.Id == threadId).ProcessorAffinity = (IntPtr) coreMask;
        }
    }
}
