using System;
using System.IO;
using System.Threading;
using System.Windows;
using TorviTro.Net.Tcp;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Common.Message;
using TorviTro.Scan.Task;
using TorviTroCommon.Common.Common;
using TorviTroCommon.Common.Threads;

namespace TorviTro.Scan
{
    /// <summary>
    /// Loads the settings, connects the sort server, starts the tasks and shows the main window;
    /// on exit saves changed settings, logs out and stops the tasks.
    /// </summary>
    public partial class App : Application
    {
        private static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "Config", "ScanConfig.json");

        private readonly ServiceTaskAdapter[] _tasks = { new ScanTask(), new ImageTask(), new UploadTask() };

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ScanConfigUtil.Load(ConfigPath);
            Execute.Initialize(SynchronizationContext.Current);
            Directory.CreateDirectory(ScanConfigParam.LocalPicDir);

            NetClientUtil.Instance.Connect(ScanConfigParam.Tcp, ScanServerMsgReceiver.Instance.JsonClientHandler);
            foreach (var task in _tasks)
            {
                task.Start();
            }

            MainWindow = new MainWindow();
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // PanelSetting restarts the program right after changing the settings, so they are
            // written before anything else for the new process to read.
            if (ScanConfigParam.IsConfigUpdate)
            {
                ScanConfigUtil.Save(ConfigPath);
            }

            if (ScanWorkingParam.IsLoggedIn)
            {
                ScanServerMsgSender.SendLogoutRequest(ScanWorkingParam.WorkerNumber);
            }

            foreach (var task in _tasks)
            {
                task.Stop();
            }

            NetClientUtil.Instance.Disconnect();
            base.OnExit(e);
        }
    }
}
