/*
 * The bloom is computed on the CPU. Each Draw copies the whole back buffer into memory, builds the
 * bright image, blurs it in two one-dimensional passes and uploads the summed pixels to the
 * texture again. Buffers are sized from the back buffer in LoadGraphicsContent, so Draw depends on
 * it having run. bloom and blurred hold three floats per small pixel, red, green and blue, each
 * from 0 to 255.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Callavio.Engine;
using Callavio.Maths.Filters;

namespace Callavio.Rendering
{
    /// <summary>
    /// Makes bright parts of the frame glow: the drawn frame is resolved, what is brighter than
    /// the threshold is kept at a quarter of the size, blurred with gaussian weights, added back
    /// onto the frame, and the result is drawn over the screen.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        /// <summary>
        /// Brightness on a 0 to 1 scale must exceed this for a pixel to count as bright.
        /// </summary>
        private const float Threshold = 0.5f;
        /// <summary>
        /// Each small pixel samples one pixel out of every 4 by 4 block; e.g. small pixel (2,1)
        /// reads full pixel (8,4).
        /// </summary>
        private const int Scale = 4;
        /// <summary>
        /// The blur reaches 4 small pixels, that is 16 full pixels, to each side.
        /// </summary>
        private const int Radius = 4;

        private ResolveTexture2D frame;
        private Color[] pixels;
        private float[] bloom;
        private float[] blurred;
        private float[] weights = new float[Radius + 1];
        private int width, height, smallWidth, smallHeight;

        public BloomComponent(Game game)
            : base(game)
        {
            // Three standard deviations fit in the radius; the weights are scaled to total 1.
            GaussianFilter filter = new GaussianFilter();
            float total = 0;
            for (int i = 0; i <= Radius; i++)
            {
                // With Radius 4 the filter is evaluated at 0, 0.75, 1.5, 2.25 and 3.
                weights[i] = filter.Evaluate(i * 3f / Radius);
                // Every weight except the centre one is applied on both sides of a pixel, so it
                // counts twice towards the total.
                total += i == 0 ? weights[i] : 2 * weights[i];
            }
            for (int i = 0; i <= Radius; i++)
            {
                weights[i] /= total;
            }
        }

        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                PresentationParameters parameters = GraphicsDevice.PresentationParameters;
                width = parameters.BackBufferWidth;
                height = parameters.BackBufferHeight;
                // Integer division drops leftover pixels; e.g. a back buffer 1030 wide gives 257
                // small columns covering 1028 pixels.
                smallWidth = width / Scale;
                smallHeight = height / Scale;
                frame = new ResolveTexture2D(GraphicsDevice, width, height, 1, SurfaceFormat.Color);
                pixels = new Color[width * height];
                bloom = new float[smallWidth * smallHeight * 3];
                blurred = new float[bloom.Length];
            }
            base.LoadGraphicsContent(loadAllContent);
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.ResolveBackBuffer(frame);
            frame.GetData(pixels);

            for (int y = 0; y < smallHeight; y++)
            {
                for (int x = 0; x < smallWidth; x++)
                {
                    // Point sampling: only the top-left pixel of each block is read, with no
                    // averaging.
                    Color c = pixels[y * Scale * width + x * Scale];
                    // Weighted luminance with 0.3, 0.59 and 0.11 for red, green and blue; e.g.
                    // pure red at 255 scores 0.3, which is not bright.
                    float brightness = (0.3f * c.R + 0.59f * c.G + 0.11f * c.B) / 255f;
                    int i = (y * smallWidth + x) * 3;
                    bool bright = brightness > Threshold;
                    bloom[i] = bright ? c.R : 0;
                    bloom[i + 1] = bright ? c.G : 0;
                    bloom[i + 2] = bright ? c.B : 0;
                }
            }

            // The first pass runs along rows, with neighbours 3 floats apart and rows smallWidth*3
            // apart. The second runs down columns with those distances swapped and writes its
            // result back into bloom.
            Blur(bloom, blurred, 3, smallWidth * 3, smallWidth);
            Blur(blurred, bloom, smallWidth * 3, 3, smallHeight);

            for (int y = 0; y < height; y++)
            {
                // Full pixels beyond the last whole block reuse the last small row and column.
                int row = Math.Min(y / Scale, smallHeight - 1) * smallWidth;
                for (int x = 0; x < width; x++)
                {
                    int i = (row + Math.Min(x / Scale, smallWidth - 1)) * 3;
                    Color c = pixels[y * width + x];
                    // The blurred colour is added to each channel and capped at 255; alpha is kept
                    // from the frame.
                    pixels[y * width + x] = new Color(
                        (byte)Math.Min(255f, c.R + bloom[i]),
                        (byte)Math.Min(255f, c.G + bloom[i + 1]),
                        (byte)Math.Min(255f, c.B + bloom[i + 2]),
                        c.A);
                }
            }

            frame.SetData(pixels);
            GraphicsHelper.SpriteBatch.Begin();
            GraphicsHelper.SpriteBatch.Draw(frame, new Rectangle(0, 0, width, height), Color.White);
            GraphicsHelper.SpriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Blurs along one direction: step is the distance between neighbours in the array, line
        /// the distance between the starts of the lines, length the number of pixels in a line.
        /// </summary>
        private void Blur(float[] source, float[] target, int step, int line, int length)
        {
            // Each line holds length pixels of 3 channels, so the line count follows from the
            // array size: smallHeight for the row pass and smallWidth for the column pass.
            int lines = source.Length / 3 / length;
            for (int l = 0; l < lines; l++)
            {
                for (int p = 0; p < length; p++)
                {
                    for (int channel = 0; channel < 3; channel++)
                    {
                        float sum = 0;
                        for (int k = -Radius; k <= Radius; k++)
                        {
                            // Positions past either end repeat the edge pixel; e.g. p 1 with k -3
                            // reads p 0.
                            int q = Math.Min(Math.Max(p + k, 0), length - 1);
                            // The weights are symmetric and sum to 1, so a line of one colour
                            // keeps that colour.
                            sum += weights[Math.Abs(k)] * source[l * line + q * step + channel];
                        }
                        target[l * line + p * step + channel] = sum;
                    }
                }
            }
        }
    }
}
