// Stand-in for the Belrenor JSON server that the syvinor app talks to: flat-colour placeholder pictures, made in code
// as real (tiny) baseline JPEG and PNG files, for head pictures and place photos, and a short WAV tone for place audio.
using System.IO.Compression;
using System.Numerics;

namespace BelrenorServer
{
    public static class Placeholders
    {
        /// <summary>A baseline JPEG of one colour; width and height are rounded up to multiples of 8.</summary>
        public static byte[] Jpeg(int width, int height, byte r, byte g, byte b)
        {
            int w = (width + 7) / 8 * 8, h = (height + 7) / 8 * 8;
            int[] ycc =
            {
                (int)Math.Round(0.299 * r + 0.587 * g + 0.114 * b),
                (int)Math.Round(128 - 0.168736 * r - 0.331264 * g + 0.5 * b),
                (int)Math.Round(128 + 0.5 * r - 0.418688 * g - 0.081312 * b),
            };
            var o = new List<byte> { 0xFF, 0xD8 };
            o.AddRange(new byte[] { 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            o.AddRange(new byte[] { 0xFF, 0xDB, 0, 67, 0 });                      // quantisation table 0: all ones
            o.AddRange(Enumerable.Repeat((byte)1, 64));
            o.AddRange(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w,
                                    3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0 });       // 3 components, no subsampling
            o.AddRange(new byte[] { 0xFF, 0xC4, 0, 31, 0x00, 0, 0, 0, 12, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
                                    0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 });        // DC table: category n -> 4-bit code n
            o.AddRange(new byte[] { 0xFF, 0xC4, 0, 20, 0x10, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0x00 }); // AC: EOB = "0"
            o.AddRange(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0, 2, 0, 3, 0, 0, 63, 0 });

            int acc = 0, nbits = 0;
            void Put(int value, int count)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    acc = (acc << 1) | ((value >> i) & 1);
                    if (++nbits == 8) { o.Add((byte)acc); if (acc == 0xFF) o.Add(0); acc = 0; nbits = 0; }
                }
            }
            var prev = new int[3];
            for (int block = 0; block < w / 8 * (h / 8); block++)
                for (int c = 0; c < 3; c++)
                {
                    int dc = 8 * (ycc[c] - 128), diff = dc - prev[c];
                    prev[c] = dc;
                    int cat = diff == 0 ? 0 : 32 - BitOperations.LeadingZeroCount((uint)Math.Abs(diff));
                    Put(cat, 4);
                    if (cat > 0) Put(diff < 0 ? diff + (1 << cat) - 1 : diff, cat);
                    Put(0, 1);                                                   // end of block
                }
            while (nbits != 0) Put(1, 1);
            o.Add(0xFF); o.Add(0xD9);
            return o.ToArray();
        }

        /// <summary>An 8-bit RGB PNG of one colour.</summary>
        public static byte[] Png(int width, int height, byte r, byte g, byte b) => Png(width, height, (x, y) => (r, g, b));

        /// <summary>An 8-bit RGB PNG whose pixel (x, y) is the given colour.</summary>
        public static byte[] Png(int width, int height, Func<int, int, (byte R, byte G, byte B)> pixel)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < height; y++)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++) { var (r, g, b) = pixel(x, y); z.WriteByte(r); z.WriteByte(g); z.WriteByte(b); }
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(png, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width,
                                            (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, 2, 0, 0, 0 });
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        /// <summary>A PCM WAV (16-bit mono, 8 kHz) of a soft 440 Hz tone, fading in and out: the audio of seeded places.</summary>
        public static byte[] Wav(int seconds)
        {
            const int rate = 8000;
            int n = rate * seconds;
            var o = new BinaryWriter(new MemoryStream());
            o.Write("RIFF"u8); o.Write(36 + 2 * n); o.Write("WAVE"u8);
            o.Write("fmt "u8); o.Write(16); o.Write((short)1); o.Write((short)1); o.Write(rate); o.Write(2 * rate); o.Write((short)2); o.Write((short)16);
            o.Write("data"u8); o.Write(2 * n);
            for (int i = 0; i < n; i++)
                o.Write((short)(4000 * Math.Min(1, Math.Min(i, n - i) / 800.0) * Math.Sin(2 * Math.PI * 440 * i / rate)));
            return ((MemoryStream)o.BaseStream).ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in body)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            crc = ~crc;
            s.Write(new byte[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            s.Write(body);
            s.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }
    }
}
