// Stand-in for Android.Graphics.Bitmap and BitmapFactory of Mono.Android: images are decoded with
// StbImageSharp, scaled in memory and written as JPEG or PNG with StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace Android.Graphics
{
    /// <summary>
    /// An image in memory, 4 bytes (RGBA) a pixel.
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        readonly byte[] _pixels;

        internal Bitmap(int width, int height, byte[] pixels)
        {
            Width = width;
            Height = height;
            _pixels = pixels;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// The formats Compress writes.
        /// </summary>
        public enum CompressFormat
        {
            Jpeg,
            Png,
        }

        /// <summary>
        /// A copy of <paramref name="src"/> scaled to the given size (nearest pixel; the filter
        /// flag asks for smoothing, which this device skips).
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }

            var pixels = new byte[dstWidth * dstHeight * 4];
            for (var y = 0; y < dstHeight; y++)
            {
                var sy = y * src.Height / dstHeight;
                for (var x = 0; x < dstWidth; x++)
                {
                    var sx = x * src.Width / dstWidth;
                    Buffer.BlockCopy(src._pixels, (sy * src.Width + sx) * 4, pixels, (y * dstWidth + x) * 4, 4);
                }
            }
            return new Bitmap(dstWidth, dstHeight, pixels);
        }

        /// <summary>
        /// Writes the image to the stream; quality (0-100) applies to JPEG.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var writer = new ImageWriter();
            if (format == CompressFormat.Jpeg)
            {
                writer.WriteJpg(_pixels, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            }
            else
            {
                writer.WritePng(_pixels, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            }
            return true;
        }
    }

    /// <summary>
    /// Decodes images.
    /// </summary>
    public static class BitmapFactory
    {
        /// <summary>
        /// Decoding options.
        /// </summary>
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutHeight { get; internal set; }
            public int OutWidth { get; internal set; }
        }

        /// <summary>
        /// The image in data[offset..offset+length], or null when it can't be decoded.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            try
            {
                using (var stream = new MemoryStream(data, offset, length))
                {
                    var image = ImageResult.FromStream(stream, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                    return new Bitmap(image.Width, image.Height, image.Data);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// As above, with options: InJustDecodeBounds only fills OutWidth and OutHeight and gives
        /// null; an InSampleSize above 1 keeps one pixel in that many each way.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var bitmap = DecodeByteArray(data, offset, length);
            if (bitmap != null && !opts.InJustDecodeBounds && opts.InSampleSize > 1)
            {
                bitmap = Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, bitmap.Width / opts.InSampleSize), Math.Max(1, bitmap.Height / opts.InSampleSize), false);
            }
            opts.OutWidth = bitmap?.Width ?? -1;
            opts.OutHeight = bitmap?.Height ?? -1;
            return opts.InJustDecodeBounds ? null : bitmap;
        }
    }
}
