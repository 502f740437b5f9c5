/*
 * On a click, sends the typed user name and password. The later LoginEvent either shows the
 * failure tip or moves the content region to PanelScan with the user name attached.
 */
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;
using TorviTro.Language.Extension;
using TorviTro.Scan.Common.Config;
using TorviTro.Scan.Common.Message;
using TorviTroCommon.Common.Common;
using TorviTroCommon.Common.Utils;

namespace TorviTro.Scan.Views
{
    /// <summary>
    /// Sends the login request; the server's answer arrives as "LoginEvent".
    /// </summary>
    public partial class PanelLogin : UserControl
    {
        public PanelLogin()
        {
            InitializeComponent();
            Broadcast.UninstallBroadcast(BroadcastTool.LoginEvent);
            Broadcast.RegisterBroadcast<bool>(BroadcastTool.LoginEvent, OnLoginEvent);
        }

        private void BtnLogin_OnClick(object sender, RoutedEventArgs e)
        {
            // Clearing the tip first keeps an old failure message from showing while the new
            // answer is awaited.
            TxtTip.Text = "";
            ScanServerMsgSender.SendLoginRequest(TxtUsername.Text, PbPassword.Password);
        }

        private void OnLoginEvent(bool success)
        {
            Execute.OnUiThread(() =>
            {
                if (!success)
                {
                    TxtTip.Text = "TipLoginFailed".GetLang();
                    return;
                }

                var parameters = new NavigationParameters();
                // The user name is read from the box when the answer arrives, not when the request
                // was sent, so editing it in between changes what PanelScan receives.
                parameters.Add("Username", TxtUsername.Text);
                RegionManager.Current.RequestNavigate("ContentRegion", "PanelScan", parameters);
            }, false);
        }
    }
}
