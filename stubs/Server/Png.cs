// Stand-in for the app's backend: the picture behind a gallery image, a small PNG made from its file
// name (sky, ground, a vehicle-shaped box), so the phone has real image bytes to show and share.
using System.IO.Compression;
using System.Text;

namespace TorsaNor.Server;

/// <summary>
/// Builds a PNG in memory: a hash of the name picks the sky and box colours, the RGB rows are
/// zlib-compressed into one IDAT chunk, and each chunk gets a big-endian length and a CRC over its
/// type and data.
/// </summary>
internal static class Png
{
    public static byte[] Picture(string name, int width, int height)
    {
        var hash = 17u;
        foreach (var ch in name) hash = hash * 31 + ch;
        var sky = ((byte)(90 + hash % 100), (byte)(140 + (hash >> 8) % 80), (byte)(200 + (hash >> 16) % 55));
        var ground = ((byte)80, (byte)76, (byte)70);
        var body = ((byte)(hash >> 4 & 0xFF), (byte)(hash >> 12 & 0xFF), (byte)(hash >> 20 & 0xFF));

        // One filter byte (0: none) before each row of RGB pixels.
        var raw = new byte[height * (1 + width * 3)];
        for (var y = 0; y < height; y++)
        {
            var row = y * (1 + width * 3);
            for (var x = 0; x < width; x++)
            {
                var inBody = x > width / 4 && x < width * 3 / 4 && y > height / 2 && y < height * 4 / 5;
                var (r, g, b) = inBody ? body : y >= height * 2 / 3 ? ground : sky;
                raw[row + 1 + x * 3] = r;
                raw[row + 2 + x * 3] = g;
                raw[row + 3 + x * 3] = b;
            }
        }

        using var packed = new MemoryStream();
        using (var zlib = new ZLibStream(packed, CompressionLevel.Optimal, leaveOpen: true)) zlib.Write(raw);

        using var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        var header = new byte[13];
        BigEndian(header, 0, (uint)width);
        BigEndian(header, 4, (uint)height);
        header[8] = 8;   // bits per channel
        header[9] = 2;   // RGB
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", packed.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void Chunk(Stream output, string type, byte[] data)
    {
        var length = new byte[4];
        BigEndian(length, 0, (uint)data.Length);
        output.Write(length);
        var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        output.Write(typeAndData);
        var crc = new byte[4];
        BigEndian(crc, 0, Crc32(typeAndData));
        output.Write(crc);
    }

    static void BigEndian(byte[] buffer, int at, uint value)
    {
        buffer[at] = (byte)(value >> 24);
        buffer[at + 1] = (byte)(value >> 16);
        buffer[at + 2] = (byte)(value >> 8);
        buffer[at + 3] = (byte)value;
    }

    static uint Crc32(byte[] data)
    {
        var crc = 0xFFFFFFFFu;
        foreach (var b in data)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
        }
        return crc ^ 0xFFFFFFFFu;
    }
}
