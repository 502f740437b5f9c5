/*
 * Runs the shared scan service as a task: preparation calls its Prepared step, each execution
 * triggers one automatic scan with a null argument, and cleanup disposes the service.
 */
using System;
using System.Diagnostics;
using System.Threading;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTroCommon.Common.Log;
using TorviTroCommon.Common.Threads;

namespace TorviTro.Scan.Task
{
    public class ScanTask : ServiceTaskAdapter
    {
        public const string TaskName = "ScanTask";

        public override int PreparedTask()
        {
            ServicesTool.ScanService.Prepared();
            return 0;
        }

        public override void ExecuteTask()
        {
            try
            {
                // No scan runs until logged in, or while manual scanning is enabled; both early
                // returns still pass through the 100 ms sleep in finally.
                if (!ScanWorkingParam.IsLoggedIn)
                {
                    return;
                }

                if (ScanConfigParam.IsManualScanEnable)
                {
                    return;
                }

                ServicesTool.ScanService.Scan(null);
            }
            catch (Exception e)
            {
                Logger.LogError(TaskName, "【ExecuteTask】： Catch an exception： " + e.Message);
            }
            finally
            {
                Thread.Sleep(100);
            }
        }

        public override int CleanTask()
        {
            // Disposes the shared ScanService obtained from ServicesTool.
            ServicesTool.ScanService.Dispose();
            return 0;
        } 

        public override void TaskExecutedWatch(Stopwatch watch)
        {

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
