// Stand-in for the XNA Framework's sprite batch and sprite fonts, which no package registry serves
// for this platform (net48 on Mono). Sprites and text are drawn with System.Drawing straight into
// the graphics device's back buffer while a batch is open: textures alpha-blended and tinted,
// text in a System.Drawing font with the same typographic layout as MeasureString. 3D drawing is
// accepted elsewhere and not rasterised: the renderer is not rebuilt.
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using SD = System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteFont
    {
        private static readonly SD.Graphics measurer = SD.Graphics.FromImage(new SD.Bitmap(1, 1, PixelFormat.Format32bppArgb));
        private readonly SD.Font font;
        private readonly int lineSpacing;

        // The size is in points, laid out at 96 dots per inch as the XNA content pipeline did.
        internal SpriteFont(string fontName, float size, SD.FontStyle style)
        {
            SD.FontFamily family = SD.FontFamily.GenericSansSerif;
            foreach (SD.FontFamily installed in new InstalledFontCollection().Families)
            {
                if (string.Equals(installed.Name, fontName, StringComparison.OrdinalIgnoreCase))
                {
                    family = installed;
                    break;
                }
            }
            if (!family.IsStyleAvailable(style))
            {
                style = SD.FontStyle.Regular;
            }
            font = new SD.Font(family, size * 96f / 72f, style, SD.GraphicsUnit.Pixel);
            lineSpacing = (int)Math.Ceiling(font.GetHeight(96f));
        }

        internal SD.Font Font
        {
            get { return font; }
        }

        public int LineSpacing
        {
            get { return lineSpacing; }
        }

        internal static SD.StringFormat Format
        {
            get
            {
                SD.StringFormat format = new SD.StringFormat(SD.StringFormat.GenericTypographic);
                format.FormatFlags |= SD.StringFormatFlags.MeasureTrailingSpaces;
                return format;
            }
        }

        public Vector2 MeasureString(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            lock (measurer)
            {
                using (SD.StringFormat format = Format)
                {
                    measurer.TextRenderingHint = TextRenderingHint.AntiAlias;
                    SD.SizeF size = measurer.MeasureString(text, font, SD.PointF.Empty, format);
                    return new Vector2(size.Width, size.Height);
                }
            }
        }
    }

    public class SpriteBatch
    {
        private readonly GraphicsDevice device;
        private SD.Graphics canvas;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }
            device = graphicsDevice;
        }

        public void Begin()
        {
            if (canvas != null)
            {
                throw new InvalidOperationException("End must be called before Begin is called again.");
            }
            canvas = SD.Graphics.FromImage(device.BackBuffer);
            canvas.CompositingMode = CompositingMode.SourceOver;
            canvas.TextRenderingHint = TextRenderingHint.AntiAlias;
        }

        public void End()
        {
            Canvas.Dispose();
            canvas = null;
        }

        public void DrawString(SpriteFont font, string text, Vector2 position, Color color)
        {
            if (font == null)
            {
                throw new ArgumentNullException("font");
            }
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            using (SD.SolidBrush brush = new SD.SolidBrush(SD.Color.FromArgb(color.A, color.R, color.G, color.B)))
            using (SD.StringFormat format = SpriteFont.Format)
            {
                Canvas.DrawString(text, font.Font, brush, position.X, position.Y, format);
            }
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            Draw(texture, new SD.RectangleF(destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width, destinationRectangle.Height), color);
        }

        private SD.Graphics Canvas
        {
            get
            {
                if (canvas == null)
                {
                    throw new InvalidOperationException("Begin must be called before drawing and End.");
                }
                return canvas;
            }
        }

        private void Draw(Texture2D texture, SD.RectangleF destination, Color color)
        {
            SD.Bitmap bitmap = texture.Bitmap;
            using (ImageAttributes attributes = new ImageAttributes())
            {
                if (color.R != 255 || color.G != 255 || color.B != 255 || color.A != 255)
                {
                    // A tint multiplies each channel, alpha included.
                    ColorMatrix matrix = new ColorMatrix();
                    matrix.Matrix00 = color.R / 255f;
                    matrix.Matrix11 = color.G / 255f;
                    matrix.Matrix22 = color.B / 255f;
                    matrix.Matrix33 = color.A / 255f;
                    attributes.SetColorMatrix(matrix);
                }
                SD.PointF[] corners = { destination.Location, new SD.PointF(destination.Right, destination.Top), new SD.PointF(destination.Left, destination.Bottom) };
                Canvas.DrawImage(bitmap, corners, new SD.RectangleF(1, 1, texture.Width, texture.Height), SD.GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
