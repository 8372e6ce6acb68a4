// Stand-in for the XNA Framework's graphics device, which no package registry serves for this
// platform (net48 on Mono). The device is a System.Drawing bitmap back buffer (32bppArgb) that
// can be cleared, copied into a texture and drawn on by SpriteBatch; the game window shows it.
// 3D drawing (user primitives) is checked and accepted and not rasterised: the renderer is not
// rebuilt.
using System;
using System.Drawing.Imaging;
using SD = System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    /// <summary>
    /// Only TriangleList exists in this stub, with XNA's value; XNA also defines point, line, strip
    /// and fan types.
    /// </summary>
    public enum PrimitiveType
    {
        TriangleList = 4,
    }

    public enum MultiSampleType
    {
        None = 0,
        NonMaskable = 1,
        TwoSamples,
        ThreeSamples,
        FourSamples,
        FiveSamples,
        SixSamples,
        SevenSamples,
        EightSamples,
        NineSamples,
        TenSamples,
        ElevenSamples,
        TwelveSamples,
        ThirteenSamples,
        FourteenSamples,
        FifteenSamples,
        SixteenSamples,
    }

    /// <summary>
    /// XNA's Viewport also has X, Y, MinDepth and MaxDepth; this stub keeps only the size.
    /// </summary>
    public struct Viewport
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// XNA's DisplayMode also reports Format, RefreshRate and AspectRatio; this stub gives only the
    /// size.
    /// </summary>
    public struct DisplayMode
    {
        internal DisplayMode(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
    }

    public class GraphicsDevice : IDisposable
    {
        private static SD.Size? screenSize;
        private SD.Bitmap backBuffer;
        private readonly PresentationParameters presentationParameters = new PresentationParameters();

        internal GraphicsDevice(int width, int height)
        {
            Resize(width, height);
        }

        internal SD.Bitmap BackBuffer
        {
            get
            {
                if (backBuffer == null)
                {
                    throw new ObjectDisposedException("GraphicsDevice");
                }
                return backBuffer;
            }
        }

        public Viewport Viewport { get; set; }

        // Nothing is rasterised, so the count of primitives drawn is what drawing leaves behind.
        public int PrimitivesDrawn { get; private set; }

        public PresentationParameters PresentationParameters
        {
            get { return presentationParameters; }
        }

        public DisplayMode DisplayMode
        {
            get
            {
                SD.Size size = ScreenSize ?? BackBuffer.Size;
                return new DisplayMode(size.Width, size.Height);
            }
        }

        // The primary screen's size, or null without a display (Mono's Windows Forms needs an X
        // display, and fails when it has none).
        private static SD.Size? ScreenSize
        {
            get
            {
                if (screenSize == null)
                {
                    screenSize = SD.Size.Empty;
                    bool unix = Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX;
                    if (!unix || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                    {
                        try
                        {
                            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.PrimaryScreen;
                            if (screen != null)
                            {
                                screenSize = screen.Bounds.Size;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return screenSize.Value.IsEmpty ? (SD.Size?)null : screenSize.Value;
            }
        }

        internal void Resize(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException(width <= 0 ? "width" : "height", "The back buffer needs a positive size.");
            }
            SD.Bitmap old = backBuffer;
            backBuffer = new SD.Bitmap(width, height, PixelFormat.Format32bppArgb);
            if (old != null)
            {
                old.Dispose();
            }
            presentationParameters.BackBufferWidth = width;
            presentationParameters.BackBufferHeight = height;
            Viewport = new Viewport { Width = width, Height = height };
        }

        public void Clear(Color color)
        {
            using (SD.Graphics g = SD.Graphics.FromImage(BackBuffer))
            {
                g.Clear(SD.Color.FromArgb(color.A, color.R, color.G, color.B));
            }
        }

        public void ResolveBackBuffer(ResolveTexture2D destination)
        {
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            if (destination.Width != BackBuffer.Width || destination.Height != BackBuffer.Height)
            {
                throw new ArgumentException("The texture's size differs from the back buffer's.", "destination");
            }
            destination.CopyFrom(BackBuffer);
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
            if (vertexData == null)
            {
                throw new ArgumentNullException("vertexData");
            }
            if (vertexOffset < 0 || primitiveCount < 0)
            {
                throw new ArgumentOutOfRangeException(vertexOffset < 0 ? "vertexOffset" : "primitiveCount");
            }
            if (primitiveType != PrimitiveType.TriangleList)
            {
                throw new ArgumentOutOfRangeException("primitiveType");
            }
            long needed = 3L * primitiveCount;
            if (primitiveCount > 0 && vertexOffset + needed > vertexData.Length)
            {
                throw new ArgumentException("vertexData holds too few vertices for " + primitiveCount + " primitives.", "vertexData");
            }
            PrimitivesDrawn += primitiveCount;
        }

        public void Dispose()
        {
            if (backBuffer != null)
            {
                backBuffer.Dispose();
                backBuffer = null;
            }
        }
    }
}
