/*
 * Displays the most recent picture: each UpdateImageEvent push carries a file path, which is
 * decoded on the UI thread into the image control and shown as text below it.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TorviTroCommon.Common.Common;
using TorviTroCommon.Common.Log;
using TorviTroCommon.Common.Utils;
using TorviTro.Scan.Common.Config;

namespace TorviTro.Scan.Views
{
    /// <summary>
    /// Shows the last picture that ImageTask saved.
    /// </summary>
    public partial class PanelImage : UserControl
    {
        public PanelImage()
        {
            InitializeComponent();
            Broadcast.UninstallBroadcast(BroadcastTool.UpdateImageEvent);
            Broadcast.RegisterBroadcast<string>(BroadcastTool.UpdateImageEvent, OnUpdateImageEvent);
        }

        /// <summary>
        /// The file is read whole, so the upload task may delete it afterwards.
        /// </summary>
        private void OnUpdateImageEvent(string path)
        {
            Execute.OnUiThread(() =>
            {
                try
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    // GetFullPath makes a relative path absolute, because the Uri constructor
                    // throws on a relative string.
                    image.UriSource = new Uri(Path.GetFullPath(path));
                    image.EndInit();
                    ImgContent.Source = image;
                    TxtImagePath.Text = path;
                }
                catch (Exception e)
                {
                    // A missing or unreadable file is logged, and the previously shown picture and
                    // path remain.
                    Logger.LogError(nameof(OnUpdateImageEvent), e.Message);
                }
            }, false);
        }
    }
}
