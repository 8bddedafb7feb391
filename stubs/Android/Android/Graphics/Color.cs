// Stand-in for Android.Graphics.Color of Mono.Android: an ARGB colour, parsed from "#RRGGBB" or
// "#AARRGGBB" text, that converts to its int value.
using System;
using System.Globalization;

namespace Android.Graphics
{
    /// <summary>
    /// Keeps a colour as four bytes that pack into one ARGB int. In this stub, ParseColor takes
    /// only "#RRGGBB" or "#AARRGGBB" and throws for a colour name such as "red", which Android
    /// accepts.
    /// </summary>
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public Color(int argb)
        {
            A = (byte)(argb >> 24);
            R = (byte)(argb >> 16);
            G = (byte)(argb >> 8);
            B = (byte)argb;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color Transparent => new Color(0);

        public int ToArgb()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        /// <summary>
        /// A colour from "#RRGGBB" or "#AARRGGBB".
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && colorString.StartsWith("#")
                && (colorString.Length == 7 || colorString.Length == 9)
                && uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
            {
                if (colorString.Length == 7)
                {
                    value |= 0xFF000000;
                }
                return new Color(unchecked((int)value));
            }
            throw new ArgumentException("Unknown color: " + colorString);
        }

        public static implicit operator int(Color color)
        {
            return color.ToArgb();
        }

        public override string ToString()
        {
            return "#" + ((uint)ToArgb()).ToString("X8");
        }
    }
}
