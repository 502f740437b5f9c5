/*
 * Converts a raw camera image from the vendor SDK into a frozen WPF BitmapSource. The unmanaged
 * bytes are first copied into managed memory. Gray and 24-bit frames are wrapped directly as
 * pixels, and JPEG frames are decoded. Invalid input, unsupported types or any exception give
 * null.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LogisticsBaseCSharp;
using LogisticsAPIStruct = LogisticsBaseCSharp.LogisticsAPIStruct;
using TorviTroCommon.Common;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.Components.CameraBarcode.Dh.Bean
{
    public static class DhImageHelper
    {
        public static BitmapSource ToBitmapSource(this DhRawImage imageInfo)
        {
            // A zero pointer, zero size or non-positive dimension returns null before any native
            // memory is read.
            if (!(imageInfo.ImageData != IntPtr.Zero && imageInfo.DataSize > 0 && imageInfo.Height > 0 && imageInfo.Width > 0))
            {
                return null;
            }

            var type = (LogisticsAPIStruct.EImageType) imageInfo.Type;

            try
            {
                switch (type)
                {
                    case LogisticsAPIStruct.EImageType.IMGTYPE_GRAY8:
                    case LogisticsAPIStruct.EImageType.IMGTYPE_RGB24:
                    {
                        var w = imageInfo.Width;
                        var h = imageInfo.Height;
                        // This is the bytes per pixel, and stride assumes rows packed with no
                        // padding. A 1024x682 RGB24 frame gives stride 3072 and a 2,095,104-byte
                        // buffer.
                        var count = type == LogisticsAPIStruct.EImageType.IMGTYPE_RGB24 ? 3 : 1;
                        var stride = w * count;
                        // RGB24 frames are handed to WPF as Bgr24, so the three bytes of each
                        // pixel are read as blue, green, red.
                        var format = count == 3 ? PixelFormats.Bgr24 : PixelFormats.Gray8;
                        var managedBuffer = new byte[h * stride];
                        // Copies h*stride bytes, not DataSize. The copy makes the bitmap
                        // independent of the native buffer's lifetime.
                        Marshal.Copy(imageInfo.ImageData, managedBuffer, 0, managedBuffer.Length);
                        var bitmapSource =
                            BitmapSource.Create(w, h, 96, 96, format,
                                null, managedBuffer,
                                stride);
                        bitmapSource.Freeze();
                        return bitmapSource;
                    }
                    case LogisticsAPIStruct.EImageType.IMGTYPE_JPG:
                    {
                        var managedBuffer = new byte[imageInfo.DataSize];
                        Marshal.Copy(imageInfo.ImageData, managedBuffer, 0, imageInfo.DataSize);
                        using (var stream = new MemoryStream(managedBuffer))
                        {
                            var bitmapSource = new BitmapImage();
                            bitmapSource.BeginInit();
                            bitmapSource.StreamSource = stream;
                            // OnLoad decodes the whole stream during EndInit, so the image stays
                            // valid after the using block disposes the MemoryStream.
                            bitmapSource.CacheOption = BitmapCacheOption.OnLoad;
                            bitmapSource.EndInit();
                            bitmapSource.Freeze();
                            return bitmapSource;
                        }
                    }

                    // Any other image type yields null.
                    default:
                        return null;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged at info level and the caller gets null.
                Logger.LogInfo("ToBitmapSource", e.Message);
                return null;
            }
        }
    }
}
