/*
 * Opens on the login view in the single content region, and each menu button replaces that
 * region's view with the one named in its Tag.
 */
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;

namespace TorviTro.Scan
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            RegionManager.Current.RequestNavigate("ContentRegion", "PanelLogin");
        }

        /// <summary>
        /// Each menu button names its view in Tag.
        /// </summary>
        private void Navigate_OnClick(object sender, RoutedEventArgs e)
        {
            // The cast throws if the sender is not a Button or its Tag holds something other than
            // a string.
            RegionManager.Current.RequestNavigate("ContentRegion", (string)((Button)sender).Tag);
        }
    }
}
