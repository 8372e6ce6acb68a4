// Stand-in for the XNA Framework's 2D textures, which no package registry serves for this platform
// (net48 on Mono). A texture keeps its pixels in memory (ARGB, row by row from the top), read and
// written as Colors, and a System.Drawing bitmap (32bppArgb) made from them for SpriteBatch to
// draw; the pixels stay the exact ones set, since Mono's GDI+ stores drawn bitmaps premultiplied.
// A resolve texture receives copies of the back buffer. 3D drawing with textures is accepted and
// not rasterised: the renderer is not rebuilt.
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SD = System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Color = 1,
    }

    public class Texture2D : IDisposable
    {
        private readonly int width;
        private readonly int height;
        private int[] pixels;
        private SD.Bitmap bitmap;
        private bool bitmapStale = true;

        internal Texture2D(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException(width <= 0 ? "width" : "height", "A texture needs a positive size.");
            }
            this.width = width;
            this.height = height;
            pixels = new int[width * height];
        }

        internal Texture2D(SD.Bitmap image)
            : this(image.Width, image.Height)
        {
            ReadPixels(image, pixels);
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        // The bitmap to draw, brought up to date with the pixels; the texture is at (1, 1) in it.
        internal SD.Bitmap Bitmap
        {
            get
            {
                CheckNotDisposed();
                if (bitmap == null)
                {
                    bitmap = new SD.Bitmap(width + 2, height + 2, PixelFormat.Format32bppArgb);
                }
                if (bitmapStale)
                {
                    WriteBordered();
                    bitmapStale = false;
                }
                return bitmap;
            }
        }

        public void GetData<T>(T[] data) where T : struct
        {
            Color[] colors = CheckData(data);
            for (int i = 0; i < colors.Length; i++)
            {
                int p = pixels[i];
                colors[i] = new Color((byte)(p >> 16), (byte)(p >> 8), (byte)p, (byte)(p >> 24));
            }
        }

        public void SetData<T>(T[] data) where T : struct
        {
            Color[] colors = CheckData(data);
            for (int i = 0; i < colors.Length; i++)
            {
                Color c = colors[i];
                pixels[i] = (c.A << 24) | (c.R << 16) | (c.G << 8) | c.B;
            }
            bitmapStale = true;
        }

        public void Dispose()
        {
            if (bitmap != null)
            {
                bitmap.Dispose();
                bitmap = null;
            }
            pixels = null;
        }

        internal void CopyFrom(SD.Bitmap source)
        {
            CheckNotDisposed();
            ReadPixels(source, pixels);
            bitmapStale = true;
        }

        private void CheckNotDisposed()
        {
            if (pixels == null)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        private Color[] CheckData<T>(T[] data)
        {
            CheckNotDisposed();
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            Color[] colors = (object)data as Color[];
            if (colors == null)
            {
                throw new NotSupportedException("Only Color pixel data is supported.");
            }
            if (colors.Length != pixels.Length)
            {
                throw new ArgumentException("The array must hold exactly Width * Height elements.", "data");
            }
            return colors;
        }

        private static void ReadPixels(SD.Bitmap source, int[] buffer)
        {
            BitmapData bits = source.LockBits(new SD.Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < bits.Height; y++)
                {
                    Marshal.Copy(IntPtr.Add(bits.Scan0, y * bits.Stride), buffer, y * bits.Width, bits.Width);
                }
            }
            finally
            {
                source.UnlockBits(bits);
            }
        }

        private void WriteBordered()
        {
            BitmapData bits = bitmap.LockBits(new SD.Rectangle(0, 0, width + 2, height + 2), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < height + 2; y++)
                {
                    int row = Math.Min(Math.Max(y - 1, 0), height - 1) * width;
                    IntPtr line = IntPtr.Add(bits.Scan0, y * bits.Stride);
                    Marshal.WriteInt32(line, pixels[row]);
                    Marshal.Copy(pixels, row, IntPtr.Add(line, 4), width);
                    Marshal.WriteInt32(line, (width + 1) * 4, pixels[row + width - 1]);
                }
            }
            finally
            {
                bitmap.UnlockBits(bits);
            }
        }
    }

    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(width, height)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }
        }
    }
}
