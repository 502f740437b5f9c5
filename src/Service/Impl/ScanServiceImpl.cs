/*
 * Picks one of five scan-mode implementations from the configured scan model at construction, then
 * forwards every IScanService call to it. Callers therefore see one service whatever mode is
 * active. For the modes shown, the chosen implementation's Prepared connects devices and
 * subscribes to events, and its Dispose undoes that, so the two are meant to be called as a pair.
 */
using System.Collections.Generic;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Service.Scan;

namespace TorviTro.Scan.Service.Impl
{
    public class ScanServiceImpl : IScanService
    {
        /// <summary>
        /// 将具体实现装配
        /// </summary>
        private readonly IScanService _service;

        public ScanServiceImpl()
        {
            // The model is read only here, so switching modes at run time needs a new instance.
            switch (ScanConfigParam.ScanModel)
            {
                case ScanModelEnum.Scan1:
                    _service = new Scan1ServiceImpl();
                    break;
                case ScanModelEnum.Scan2:
                    _service = new Scan2ServiceImpl();
                    break;
                case ScanModelEnum.Scan3:
                    _service = new Scan3ServiceImpl();
                    break;
                case ScanModelEnum.Scan4:
                    _service = new Scan4ServiceImpl();
                    break;
                case ScanModelEnum.Scan5:
                    _service = new Scan5ServiceImpl();
                    break;
            }
        }

        public List<UiWidgetInfo> LoadLeftUi()
        {
            return _service.LoadLeftUi();
        }

        public List<UiWidgetInfo> LoadRightUi()
        {
            return _service.LoadRightUi();
        }

        public List<UiButtonInfo> LoadActionUi()
        {
            return _service.LoadActionUi();
        }

        /// <summary>
        /// For the modes shown, this is where device connections and event subscriptions are made,
        /// and Dispose below releases them.
        /// </summary>
        public void Prepared()
        {
            _service.Prepared();
        }

        public void Scan(string barcode)
        {
            _service.Scan(barcode);
        }

        public void Dispose()
        {
            _service.Dispose();
        }
    }
}
