/*
 * Code-behind for a WPF user control that holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using HandyControl.Controls;
using HandyControl.Data;
using MessageBox = HandyControl.Controls.MessageBox;
namespace TorviTro.Scan.Views
{
    public partial class PanelTest : System.Windows.Controls.UserControl
    {
        public PanelTest()
        {
            // Builds the XAML-declared elements; without this call the control renders empty.
            this.InitializeComponent();
        }
    }
}
