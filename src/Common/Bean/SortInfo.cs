namespace TorviTro.Scan.Common.Bean
{
    /// <summary>
    /// 需要传回给输送线的信息
    /// </summary>
    public class SortInfo
    {

        /// <summary>
        /// Barcode the rest of this record refers to. Every value here, weight and sizes included,
        /// is a string, so no unit or number format is applied. ImagePath is empty when no image
        /// was uploaded.
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// 分拣口
        /// </summary>
        public string FactualSlot { get; set; }
        /// <summary>
        /// 信息
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 重量
        /// </summary>
        public string Weight { get; set; }

        /// <summary>
        /// 实时称重
        /// </summary>
        public string RealTimeWeight { get; set; }
        /// <summary>
        /// 体积
        /// </summary>
        public string Volume { get; set; }
        /// <summary>
        /// 长
        /// </summary>
        public string Length { get; set; }
        /// <summary>
        /// 宽
        /// </summary>
        public string Width { get; set; }
        /// <summary>
        /// 高
        /// </summary>
        public string Height { get; set; }
        /// <summary>
        /// 图片url,不传图则返回空
        /// </summary>
        public string ImagePath { get; set; }
    }
}
