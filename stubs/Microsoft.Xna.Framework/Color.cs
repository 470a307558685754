// Stand-in for the XNA Framework 3.1: Color, four bytes, in the Graphics namespace as in 3.1.
using System;

namespace Microsoft.Xna.Framework.Graphics {
    public struct Color : IEquatable<Color> {
        public byte R, G, B, A;

        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public Color(Color rgb, byte a) : this(rgb.R, rgb.G, rgb.B, a) { }
        /// <summary>The alpha is 0 to 1, clamped.</summary>
        public Color(Color rgb, float a) : this(rgb.R, rgb.G, rgb.B, ToByte(a)) { }

        private static byte ToByte(float value) { return (byte)Math.Round(MathHelper.Clamp(value, 0, 1) * 255); }

        public Vector3 ToVector3() { return new Vector3(R / 255f, G / 255f, B / 255f); }
        public static Color Lerp(Color a, Color b, float amount) {
            return new Color((byte)(a.R + (b.R - a.R) * amount), (byte)(a.G + (b.G - a.G) * amount),
                             (byte)(a.B + (b.B - a.B) * amount), (byte)(a.A + (b.A - a.A) * amount));
        }

        public bool Equals(Color other) { return R == other.R && G == other.G && B == other.B && A == other.A; }
        public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
        public override int GetHashCode() { return HashCode.Combine(R, G, B, A); }
        public static bool operator ==(Color a, Color b) { return a.Equals(b); }
        public static bool operator !=(Color a, Color b) { return !a.Equals(b); }

        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color Snow { get { return new Color(255, 250, 250, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color Green { get { return new Color(0, 128, 0, 255); } }
        public static Color Blue { get { return new Color(0, 0, 255, 255); } }
        public static Color Gold { get { return new Color(255, 215, 0, 255); } }
        public static Color LightBlue { get { return new Color(173, 216, 230, 255); } }
        public static Color DarkRed { get { return new Color(139, 0, 0, 255); } }
    }
}
