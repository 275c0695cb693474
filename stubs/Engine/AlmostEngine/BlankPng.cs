// Stand-in helper for the screenshot plug-ins (AlmostEngine, VoxelBusters): encodes a blank (opaque black) PNG
// of a given size, the picture a headless screen gives.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace AlmostEngine.Screenshot
{
    internal static class BlankPng
    {
        private static readonly uint[] _crcTable = MakeCrcTable();

        public static byte[] Encode(int width, int height)
        {
            using MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;  // bits per sample
            header[9] = 2;  // truecolour RGB
            WriteChunk(png, "IHDR", header);
            using MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + 3 * width];  // filter byte 0, then black pixels
                for (int y = 0; y < height; y++)
                {
                    zlib.Write(row);
                }
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteBigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++)
            {
                crc = _crcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            }
            foreach (byte b in data)
            {
                crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            byte[] tail = new byte[4];
            WriteBigEndian(tail, 0, crc ^ 0xFFFFFFFF);
            stream.Write(head);
            stream.Write(data);
            stream.Write(tail);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint[] MakeCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
