/*
 * Scales a WPF bitmap to a fixed pixel size and writes a bitmap to disk with an encoder chosen
 * from the file extension. Both methods are independent static helpers.
 */
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TorviTro.Scan.Common.Utils
{
    public class ImageUtil
    {
        public static BitmapSource ResizeBitmapSource(BitmapSource source, int targetWidth = 1024, int targetHeight = 682)
        {
            if (source == null)
                return null;
            // Each axis gets its own scale factor, so the aspect ratio is not kept. For example, a
            // 4096x2048 source gets 0.25 horizontally and about 0.333 vertically, which stretches
            // it to 1024x682.
            var transform = new ScaleTransform((double)targetWidth / source.PixelWidth, (double)targetHeight / source.PixelHeight, 0, 0);
            var transformedBitmap = new TransformedBitmap(source, transform);
            var bitmap = new WriteableBitmap(transformedBitmap);
            // Freezing makes the result read-only, so other threads, such as the UI thread, can
            // use it.
            bitmap.Freeze();
            return bitmap;
        }

        public static void Save(BitmapSource bitmap, string filePath)
        {
            // 创建编码器
            var extension = Path.GetExtension(filePath).ToLower();
            // The extension is lowercased first, so ".JPG" also matches. Any other extension, or
            // none at all, is written as PNG under the path as given.
            BitmapEncoder encoder = extension switch
            {
                ".jpg" => new JpegBitmapEncoder(),
                ".jpeg" => new JpegBitmapEncoder(),
                ".png" => new PngBitmapEncoder(),
                ".bmp" => new BmpBitmapEncoder(),
                ".gif" => new GifBitmapEncoder(),
                ".tiff" => new TiffBitmapEncoder(),
                _ => new PngBitmapEncoder()
            };
            // Only a single frame is encoded.
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using FileStream fileStream = new FileStream(filePath, FileMode.Create);
            // FileMode.Create overwrites an existing file. The stream is disposed when the method
            // returns.
            encoder.Save(fileStream);
        }
    }
}
