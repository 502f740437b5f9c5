// Stand-in for HandyControl's Growl (WPF): a short warning notice near the main window that closes
// after WaitTime seconds; callable from any thread. Without a running UI there is no window to
// show it near, and nothing is shown.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using HandyControl.Data;
using TorviTroCommon.Common.Common;

namespace HandyControl.Controls
{
    public static class Growl
    {
        public static void Warning(string message, string token)
        {
            Warning(new GrowlInfo { Message = message });
        }

        public static void Warning(GrowlInfo info)
        {
            if (!Execute.HasUiContext) return;
            Execute.OnUiThread(() => Show(info), false);
        }

        private static void Show(GrowlInfo info)
        {
            var owner = Application.Current?.MainWindow;
            var notice = new Window
            {
                Owner = owner,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowActivated = false,
                ShowInTaskbar = false,
                Topmost = true,
                Background = Brushes.Orange,
                Content = new TextBlock { Text = info.Message, Margin = new Thickness(12), FontSize = 16, Foreground = Brushes.White }
            };
            notice.Loaded += (s, e) =>
            {
                if (owner == null) return;
                notice.Left = owner.Left + owner.ActualWidth - notice.ActualWidth - 20;
                notice.Top = owner.Top + 40;
            };
            notice.Show();
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(info.WaitTime) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                notice.Close();
            };
            timer.Start();
        }
    }
}
