/*
 * Connects the record panel to its PanelRecordViewModel. A page number broadcast under
 * UpdateRecordEvent goes to PageUpdated, and page changes from the Pagination control go to
 * PageUpdatedCmd with the event args.
 */
using TorviTro.Scan.ViewModels;
using TorviTroCommon.Business;
using TorviTroCommon.Common.Common;
using TorviTroCommon.Common.Eargs;
using TorviTroCommon.Common.Log;
using TorviTroCommon.Common.Utils;
using System.Windows;
using System.Windows.Controls;
using TorviTro.Language.Extension;
using TorviTro.Scan.Common.Config;
using HandyControl.Data;

namespace TorviTro.Scan.Views
{
    public partial class PanelRecord
    {
        private readonly PanelRecordViewModel _vm;

        public PanelRecord()
        {
            InitializeComponent();
            // Null when the DataContext is not a PanelRecordViewModel; both handlers would then
            // throw.
            _vm = DataContext as PanelRecordViewModel;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Uninstalled first, so each Loaded sets up the page handler afresh under this event
            // name.
            Broadcast.UninstallBroadcast(BroadcastTool.UpdateRecordEvent);
            Broadcast.RegisterBroadcast<int>(BroadcastTool.UpdateRecordEvent, OnUpdateRecordEvent);
        }

        private void OnUpdateRecordEvent(int currentPage)
        {
            _vm.PageUpdated(currentPage);
        }

        private void Pagination_OnPageUpdated(object sender, FunctionEventArgs<int> e)
        {
            _vm.PageUpdatedCmd.Execute(e);
        }
    }
}
