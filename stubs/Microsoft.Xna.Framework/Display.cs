// Stand-in for the XNA Framework 3.1's screen: what the last frame drew, one line a draw, printed
// on the "screen" command.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework.Graphics {
    internal static class Display {
        private static readonly List<string> lines = new List<string>();
        internal static Effect ActiveEffect;

        internal static void Clear() { lines.Clear(); }
        internal static void Add(string line) { lines.Add(line); }
        internal static void Print() { foreach (string line in lines) Console.WriteLine(line); }

        internal static string Number(float value) { return value.ToString("0.00", CultureInfo.InvariantCulture); }
        internal static string Numbers(params float[] values) { return string.Join(",", Array.ConvertAll(values, Number)); }
        internal static string Colour(Color c) { return c.R + "," + c.G + "," + c.B + "," + c.A; }
    }
}
