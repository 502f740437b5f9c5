using TorviTro.Scan.Common.Bean;
using System.Collections.Generic;

namespace TorviTro.Scan.Service
{
    /// <summary>
    /// 扫描集合
    /// </summary>
    public interface IScanService
    {


        /// <summary>
        /// 加载左边界面控制区域
        /// </summary>
        List<UiWidgetInfo> LoadLeftUi();


        /// <summary>
        /// 加载右边界面控制区域
        /// </summary>
        List<UiWidgetInfo> LoadRightUi();

        /// <summary>
        /// 加载操作按键区域
        /// </summary>
        List<UiButtonInfo> LoadActionUi();

        /// <summary>
        /// 准备
        /// </summary>
        void Prepared();

        /// <summary>
        /// 扫描
        /// </summary>
        /// <param name="barcode"></param>
        void Scan(string barcode);


        /// <summary>
        /// 释放资源
        /// </summary>
        void Dispose();
    }

}
