// Stand-in for HandyControl's Dialog (WPF): shows content over the window whose attached
// Dialog.Token matches, until Close is called; GetResultAsync ends when it closes.
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace HandyControl.Controls
{
    public class Dialog : ContentControl
    {
        public static readonly DependencyProperty TokenProperty = DependencyProperty.RegisterAttached(
            "Token", typeof(string), typeof(Dialog), new PropertyMetadata(null));

        private readonly TaskCompletionSource<bool> _closed = new TaskCompletionSource<bool>();
        private Window _host;

        public static string GetToken(DependencyObject obj) => (string)obj.GetValue(TokenProperty);

        public static void SetToken(DependencyObject obj, string value) => obj.SetValue(TokenProperty, value);

        public static Dialog Show(object content, string token)
        {
            var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => GetToken(w) == token)
                        ?? Application.Current.MainWindow;
            var dialog = new Dialog { Content = content, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
            // This stub opens a separate borderless, half-transparent window laid over the owner.
            // HandyControl instead places the dialog inside the host window that carries the
            // token.
            dialog._host = new Window
            {
                Owner = owner,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)),
                Left = owner.Left,
                Top = owner.Top,
                Width = owner.ActualWidth,
                Height = owner.ActualHeight,
                Content = dialog
            };
            dialog._host.Closed += (s, e) => dialog._closed.TrySetResult(true);
            dialog._host.Show();
            return dialog;
        }

        public void Close()
        {
            _host?.Close();
        }

        internal Task<bool> Closed => _closed.Task;
    }
}

namespace HandyControl.Tools.Extension
{
    using HandyControl.Controls;

    public static class DialogExtension
    {
        public static async Task<T> GetResultAsync<T>(this Dialog dialog)
        {
            await dialog.Closed;
            // This stub always gives default(T) once the dialog closes. In HandyControl the result
            // comes from the dialog content's IDialogResultable.
            return default;
        }
    }
}
