/*
 * Wraps a raw image buffer as a pointer plus its width, height, type, byte size and block index.
 * One constructor stores a given pointer as is. The other pins a managed byte array so its address
 * can be exposed as ImageData until Dispose or the finalizer frees the pin. Clone copies the bytes
 * into newly allocated unmanaged memory. It returns the shared EmptyImage when there is nothing to
 * copy or when copying fails.
 */
using System;
using System.Runtime.InteropServices;
using LogisticsBaseCSharp.LogisticsAPIStruct;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.Components.CameraBarcode.Dh.Bean
{
    /// <summary>
    /// 图片类，实现了IDisposable和ICloneable接口
    /// </summary>
    public partial class DhRawImage : IDisposable, ICloneable
    {
        public DhRawImage(int width, int height, int type, int datasize, IntPtr data, UInt32 imageIndex)
        {
            Width = width;
            Height = height;
            Type = type;
            DataSize = datasize;
            // No GC handle is allocated here, so Dispose leaves this pointer untouched.
            ImageData = data;
            ImageIndex = imageIndex;
        }

        public DhRawImage(int width, int height, int type, int datasize, byte[] data, UInt32 imageIndex)
        {
            Width = width;
            Height = height;
            Type = type;
            DataSize = datasize;
            _bytes = data;
            ImageIndex = imageIndex;
            // Pinning keeps the array from moving, so the address taken next stays valid until the
            // handle is freed.
            _gcHandle = GCHandle.Alloc(_bytes, GCHandleType.Pinned);
            ImageData = _gcHandle.AddrOfPinnedObject();
        }

        ~DhRawImage()
        {
            Dispose(false);
        }

        /// <summary>
        /// 图像宽
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 图像高
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 图像类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 图像大小
        /// </summary>
        public int DataSize { get; set; }
        /// <summary>
        /// 位图像数据
        /// </summary>
        public IntPtr ImageData { get; set; }
        /// <summary>
        /// 图像块ID
        /// </summary>
        public UInt32 ImageIndex { get; set; }

        /// <summary>
        /// 将VslbImage对象转换为DhRawImage对象
        /// </summary>
        /// <param name="image">原始图</param>
        public static implicit operator DhRawImage(VslbImage image)
        {
            VslbImage temp = image.Clone();
            // The wrapper points at the clone's buffer, while the index comes from the source
            // image.
            return new DhRawImage(temp.width, temp.height, temp.type, temp.dataSize, temp.ImageData, image.img_idx);
        }

        /// <summary>
        /// 深拷贝
        /// </summary>
        public object Clone()
        {
            try
            {
                if (DataSize > 0 && ImageData != IntPtr.Zero)
                {
                    // DataSize bytes of unmanaged memory are allocated, so a copy never shares
                    // memory with its source.
                    IntPtr ptr = Marshal.AllocHGlobal(DataSize);
                    LogisticsBaseCSharp.LogisticsAPI.CopyMemory(ptr, ImageData, DataSize);
                    return new DhRawImage(Width, Height, Type, DataSize, ptr, ImageIndex);
                }
            }
            catch (System.Exception ex)
            {
                Logger.LogInfo("DhRawImage.Clone", ex.Message);
            }
            // Callers get the same shared instance for a zero size, a zero pointer or an
            // exception, so they should compare against EmptyImage rather than expect a fresh
            // object.
            return EmptyImage;
        }

        #region IDisposable 成员
        /// <summary>
        /// 释放本类及其成员占用的资源，清空本对象和成员对象的托管资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Once freed explicitly, the finalizer no longer needs to run.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Frees the pinned buffer of an image made from a byte array; a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            // A default GCHandle reports not allocated, so only images built from a byte array
            // free anything here.
            if (_gcHandle.IsAllocated)
            {
                _gcHandle.Free();
            }

            _isDisposed = true;
        }
        #endregion

        /// <summary>
        /// Zero size and a zero pointer make Clone return this same instance again.
        /// </summary>
        public static readonly DhRawImage EmptyImage = new DhRawImage(0, 0, 0, 0, System.IntPtr.Zero, 0);

        private GCHandle _gcHandle;
        private bool _isDisposed = false;
        /// <summary>
        /// Keeps a reference to the pinned array for as long as the image exists.
        /// </summary>
        private byte[] _bytes = null;
    }
}
