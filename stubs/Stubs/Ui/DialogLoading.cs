// Stand-in for the maker's TorviTro.Ui dialog content (WPF): a text with an optional busy bar and
// close button; it closes on a click when asked, or by itself after showTimes ms, then calls
// onClosed and closes the dialog that hosts it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace TorviTro.Ui.Dialog
{
    public class DialogLoading : UserControl
    {
        private readonly Action _onClosed;
        private readonly Border _border;
        private readonly TextBlock _text;
        private bool _closed;

        public DialogLoading(string content, Action onClosed, long showTimes, bool closeBtnShow, bool loadingShow, bool closeAnywhere)
        {
            _onClosed = onClosed;
            _text = new TextBlock { Text = content, FontSize = 24, TextWrapping = TextWrapping.Wrap, HorizontalAlignment = HorizontalAlignment.Center };
            var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16) };
            panel.Children.Add(_text);
            if (loadingShow)
            {
                panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 6, Margin = new Thickness(0, 12, 0, 0) });
            }
            if (closeBtnShow)
            {
                var button = new Button { Content = "X", HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 12, 0, 0), Padding = new Thickness(12, 2, 12, 2) };
                button.Click += (s, e) => CloseDialog();
                panel.Children.Add(button);
            }
            _border = new Border { Child = panel, CornerRadius = new CornerRadius(6), Background = Brushes.White };
            Content = _border;
            if (closeAnywhere)
            {
                MouseLeftButtonUp += (s, e) => CloseDialog();
            }
            if (showTimes > 0)
            {
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(showTimes) };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    CloseDialog();
                };
                timer.Start();
            }
        }

        public void SetColor(Brush background, Brush foreground)
        {
            _border.Background = background;
            _text.Foreground = foreground;
        }

        public void SetSize(int[] widthHeight)
        {
            if (widthHeight == null || widthHeight.Length < 2) return;
            Width = widthHeight[0];
            Height = widthHeight[1];
        }

        private void CloseDialog()
        {
            if (_closed) return;
            _closed = true;
            DependencyObject parent = this;
            while (parent != null && !(parent is HandyControl.Controls.Dialog))
            {
                parent = LogicalTreeHelper.GetParent(parent) ?? VisualTreeHelper.GetParent(parent);
            }
            (parent as HandyControl.Controls.Dialog)?.Close();
            _onClosed?.Invoke();
        }
    }
}
