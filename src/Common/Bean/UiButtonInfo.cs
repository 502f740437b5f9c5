using System.Windows;
using Prism.Mvvm;

namespace TorviTro.Scan.Common.Bean
{
    /// <summary>
    /// 操作按键信息: PanelLeft binds the button label to Content, picks the style by Type (1 to 5)
    /// and attaches Handler to the click.
    /// </summary>
    public class UiButtonInfo : BindableBase
    {
        private string _content;

        /// <summary>
        /// 按键文字 - 语言键, 切换语言时重新翻译
        /// </summary>
        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        /// <summary>
        /// 按键样式
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 点击事件
        /// </summary>
        public RoutedEventHandler Handler { get; set; }
    }
}
