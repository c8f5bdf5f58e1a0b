// A blank (white) PNG of a given size: the stand-ins' textures and screenshots, and the platform API stand-in's
// images (its project compiles this file too).
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

static class Png
{
    internal static byte[] Blank(int width, int height)
    {
        MemoryStream raw = new MemoryStream();
        for (int y = 0; y < height; y++)
        {
            raw.WriteByte(0);
            for (int x = 0; x < width * 3; x++)
                raw.WriteByte(255);
        }
        MemoryStream packed = new MemoryStream();
        using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            raw.WriteTo(z);
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
        byte[] header = new byte[13];
        BigEndian(header, 0, (uint)width);
        BigEndian(header, 4, (uint)height);
        header[8] = 8;
        header[9] = 2;
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", packed.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(MemoryStream s, string type, byte[] data)
    {
        byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        byte[] number = new byte[4];
        BigEndian(number, 0, (uint)data.Length);
        s.Write(number, 0, 4);
        s.Write(typed, 0, typed.Length);
        uint crc = 0xFFFFFFFF;
        foreach (byte b in typed)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        BigEndian(number, 0, ~crc);
        s.Write(number, 0, 4);
    }

    static void BigEndian(byte[] buffer, int at, uint value)
    {
        buffer[at] = (byte)(value >> 24);
        buffer[at + 1] = (byte)(value >> 16);
        buffer[at + 2] = (byte)(value >> 8);
        buffer[at + 3] = (byte)value;
    }
}
