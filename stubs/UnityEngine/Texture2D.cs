// Stand-in for Unity's Texture2D: nothing renders, so read pixels stay blank; EncodeToPNG writes a real PNG.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 }

    public class Texture2D : Object
    {
        private int m_Width;
        private int m_Height;
        private byte[] m_Pixels;

        public Texture2D(int a_Width, int a_Height, TextureFormat a_Format, bool a_MipMaps)
        {
            // The format and mip-map arguments are ignored, so no mip levels exist and each pixel
            // takes three bytes.
            m_Width = a_Width;
            m_Height = a_Height;
            m_Pixels = new byte[a_Width * a_Height * 3];
        }

        /// <summary>
        /// Empty here, so the pixels stay zero, whereas Unity copies the given screen rectangle
        /// into the texture.
        /// </summary>
        public void ReadPixels(Rect a_Source, int a_X, int a_Y) { }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            MemoryStream t_Rows = new MemoryStream();
            using (ZLibStream t_Zip = new ZLibStream(t_Rows, CompressionLevel.Optimal, true))
            {
                for (int y = 0; y < m_Height; ++y)
                {
                    t_Zip.WriteByte(0);
                    t_Zip.Write(m_Pixels, y * m_Width * 3, m_Width * 3);
                }
            }
            byte[] t_Header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(t_Header, m_Width);
            BinaryPrimitives.WriteInt32BigEndian(t_Header.AsSpan(4), m_Height);
            t_Header[8] = 8;
            t_Header[9] = 2;

            MemoryStream t_Png = new MemoryStream();
            t_Png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(t_Png, "IHDR", t_Header);
            WriteChunk(t_Png, "IDAT", t_Rows.ToArray());
            WriteChunk(t_Png, "IEND", new byte[0]);
            return t_Png.ToArray();
        }

        private static void WriteChunk(Stream a_Png, string a_Type, byte[] a_Data)
        {
            byte[] t_Chunk = new byte[a_Data.Length + 4];
            Encoding.ASCII.GetBytes(a_Type).CopyTo(t_Chunk, 0);
            a_Data.CopyTo(t_Chunk, 4);
            uint t_Crc = 0xFFFFFFFF;
            foreach (byte t_Byte in t_Chunk)
            {
                t_Crc ^= t_Byte;
                for (int k = 0; k < 8; ++k) { t_Crc = (t_Crc & 1) != 0 ? 0xEDB88320 ^ (t_Crc >> 1) : t_Crc >> 1; }
            }
            byte[] t_Number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(t_Number, a_Data.Length);
            a_Png.Write(t_Number);
            a_Png.Write(t_Chunk);
            BinaryPrimitives.WriteUInt32BigEndian(t_Number, ~t_Crc);
            a_Png.Write(t_Number);
        }
    }
}
