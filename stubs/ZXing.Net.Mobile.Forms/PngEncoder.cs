// Stand-in for the ZXing.Net.Mobile.Forms package (not served here): only the members Gartevik uses.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Writes a barcode matrix as an 8-bit greyscale PNG: black for set modules, white for the
    /// rest.
    /// </summary>
    internal static class PngEncoder
    {
        private static readonly byte[] Signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private static readonly uint[] CrcTable = CreateCrcTable();

        /// <summary>
        /// Returns the PNG file of <paramref name="matrix"/>, one pixel per matrix cell.
        /// </summary>
        public static byte[] Encode(BitMatrix matrix)
        {
            int width = matrix.Width;
            int height = matrix.Height;

            // Each scanline is a filter byte (0, none) followed by one grey byte per pixel.
            byte[] scanlines = new byte[height * (width + 1)];
            for (int y = 0; y < height; y++)
            {
                int row = y * (width + 1);
                for (int x = 0; x < width; x++)
                    scanlines[row + 1 + x] = matrix[x, y] ? (byte)0 : (byte)255;
            }

            byte[] header = new byte[13];
            WriteUInt32(header, 0, (uint)width);
            WriteUInt32(header, 4, (uint)height);
            header[8] = 8;  // bit depth
            header[9] = 0;  // colour type: greyscale
            header[10] = 0; // compression: deflate
            header[11] = 0; // filter method
            header[12] = 0; // no interlace

            byte[] data;
            using (var compressed = new MemoryStream())
            {
                using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                    zlib.Write(scanlines, 0, scanlines.Length);
                data = compressed.ToArray();
            }

            using (var png = new MemoryStream())
            {
                png.Write(Signature, 0, Signature.Length);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", data);
                WriteChunk(png, "IEND", Array.Empty<byte>());
                return png.ToArray();
            }
        }

        /// <summary>
        /// Writes one chunk: length, type, data and the CRC-32 of type and data.
        /// </summary>
        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            byte[] number = new byte[4];

            WriteUInt32(number, 0, (uint)data.Length);
            stream.Write(number, 0, 4);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);

            uint crc = Crc32(0xFFFFFFFFu, typeBytes);
            crc = Crc32(crc, data) ^ 0xFFFFFFFFu;
            WriteUInt32(number, 0, crc);
            stream.Write(number, 0, 4);
        }

        /// <summary>Writes a big-endian 32-bit number.</summary>
        private static void WriteUInt32(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        /// <summary>Continues a CRC-32 (polynomial 0xEDB88320) over <paramref name="bytes"/>.</summary>
        private static uint Crc32(uint crc, byte[] bytes)
        {
            foreach (byte b in bytes)
                crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        /// <summary>The CRC-32 of each byte value.</summary>
        private static uint[] CreateCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
