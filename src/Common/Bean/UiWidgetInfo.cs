namespace TorviTro.Scan.Common.Bean
{
    /// <summary>
    /// [区域名][按键] \t 名称 \t 是否显示 \t 模式 \t 顺序
    /// </summary>
    public class UiWidgetInfo
    {
        /// <summary>
        /// [区域名][按键]\t 名称 \t 是否显示 \t 模式 \t 顺序
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 名称 \t[区域名][按键] \t 是否显示 \t 模式 \t 顺序
        /// </summary>
        public bool IsShow { get; set; }
        /// <summary>
        /// 名称 \t 是否显示 \t[区域名][按键] \t 模式 \t 顺序
        /// </summary>
        public bool IsEnable { get; set; }
        /// <summary>
        /// 名称 \t 是否显示 \t 模式 \t[区域名][按键] \t 顺序
        /// </summary>
        public int Model { get; set; }
        /// <summary>
        /// 名称 \t 是否显示 \t 模式 \t 顺序 \t[区域名][按键]
        /// </summary>
        public int Index { get; set; }

    }
}
