// Stand-in for the XNA Framework's Color, which no package registry serves for this platform
// (net48 on Mono). It holds only the members this project calls.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Color
    {
        private byte r, g, b, a;

        public Color(byte r, byte g, byte b)
            : this(r, g, b, 255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        // Float components are clamped to [0, 1] and scaled to 0..255, rounding to nearest.
        public Color(float r, float g, float b, float a)
        {
            this.r = ToByte(r);
            this.g = ToByte(g);
            this.b = ToByte(b);
            this.a = ToByte(a);
        }

        public Color(Vector4 color)
            : this(color.X, color.Y, color.Z, color.W)
        {
        }

        public byte R { get { return r; } }
        public byte G { get { return g; } }
        public byte B { get { return b; } }
        public byte A { get { return a; } }

        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }

        // NaN counts as 0.
        private static byte ToByte(float value)
        {
            if (!(value > 0f))
            {
                return 0;
            }
            if (value >= 1f)
            {
                return 255;
            }
            return (byte)(value * 255f + 0.5f);
        }

        public Vector4 ToVector4()
        {
            return new Vector4(r / 255f, g / 255f, b / 255f, a / 255f);
        }
    }
}
