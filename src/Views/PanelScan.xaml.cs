/*
 * Code-behind for a WPF user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using HandyControl.Controls;
using HandyControl.Data;

namespace TorviTro.Scan.Views
{
    public partial class PanelScan : System.Windows.Controls.UserControl
    {
        public PanelScan()
        {
            this.InitializeComponent();
        }
    }
}
