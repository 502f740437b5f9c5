/*
 * Applies the right panel's layout from the widget list that ScanService.LoadRightUi returns, once
 * per Loaded. Each widget name selects one change: the tab shown in TcContent, or the visibility
 * of the record panel's page tool, its weight column or its four size columns. Unlisted names are
 * ignored, and a null list changes nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.ViewModels;
using TorviTroCommon.Business;
using TorviTroCommon.Common.Common;
using TorviTroCommon.Common.Eargs;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.Views
{
    public partial class PanelRight
    {
        public PanelRight()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            OnUpdateUi(ServicesTool.ScanService.LoadRightUi());
        }

        private void OnUpdateUi(List<UiWidgetInfo> widgets)
        {
            if (widgets == null)
            {
                return;
            }

            foreach (var widget in widgets)
            {
                switch (widget.Name)
                {
                    case "ChangeTabIndex":
                        DoUpdateUiElement(TcContent, widget);
                        break;
                    case "ChangePageToolShow":
                        DoChangeRecordPageToolShow(widget);
                        break;
                    case "ChangeTableWeightShow":
                        ChangeTableWeightShow(widget);
                        break;
                    case "ChangeTableVolumeShow":
                        ChangeTableVolumeShow(widget);
                        break;
                }
            }
        }

        private void DoUpdateUiElement(TabControl control, UiWidgetInfo widget)
        {
            // Model is used as the tab index; for example, Model 1 selects the second tab.
            control.SelectedIndex = widget.Model;
        }

        /// <summary>
        /// Acts on an element inside the TiPanelRecord panel. IsShow false collapses it, so it
        /// takes no space.
        /// </summary>
        private void DoChangeRecordPageToolShow(UiWidgetInfo widget)
        {
            TiPanelRecord.PageTool.Visibility = widget.IsShow ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ChangeTableWeightShow(UiWidgetInfo widget)
        {
            TiPanelRecord.DgCWeight.Visibility = widget.IsShow ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ChangeTableVolumeShow(UiWidgetInfo widget)
        {
            // The length, width, height and volume columns share one switch, so they are shown or
            // hidden together.
            TiPanelRecord.DgCLength.Visibility = widget.IsShow ? Visibility.Visible : Visibility.Collapsed;
            TiPanelRecord.DgCWidth.Visibility = widget.IsShow ? Visibility.Visible : Visibility.Collapsed;
            TiPanelRecord.DgCHeight.Visibility = widget.IsShow ? Visibility.Visible : Visibility.Collapsed;
            TiPanelRecord.DgCVolume.Visibility = widget.IsShow ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
