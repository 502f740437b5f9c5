namespace TorviTro.Scan.Common.Config
{
    /// <summary>
    /// 事件广播工具类
    /// </summary>
    public class BroadcastTool
    {
        /// <summary>
        /// Viewmodel相应检测SavedBarcodeList变化
        /// </summary>
        public const string LoginEvent = "LoginEvent";
        /// <summary>
        /// MainWindow响应检测SavedBarcodeList变化
        /// </summary>
        public const string UpdateSortInfoEvent = "UpdateSortInfoEvent";
        /// <summary>
        /// MainWindow响应检测CurrentPacketInfo变化
        /// </summary>
        public const string UpdateImageEvent = "UpdateImageEvent";
        /// <summary>
        /// MainWindow响应检测CurrentPacketInfo变化
        /// </summary>
        public const string UpdateMsgInfoEvent = "UpdateMsgInfoEvent";
        /// <summary>
        /// MainWindow响应检测CurrentPacketInfo变化
        /// </summary>
        public const string UpdateRecordEvent = "UpdateRecordEvent";
    }
}
