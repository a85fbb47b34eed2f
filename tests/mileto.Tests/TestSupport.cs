/*
 * Supplies test fixtures: a disposable, uniquely named temp folder, an AppStatus started for a
 * chosen UI culture, a poll for results produced on other threads, and a builder of small valid
 * PNG images. Png builds the raw scanlines, compresses them with zlib, then writes the header,
 * data and end chunks through Chunk, which frames each one with a big-endian length and a CRC.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using mileto;

namespace mileto.Tests
{
    /// <summary>
    /// A fresh folder under the temp folder, removed with its contents at the end of a test.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            // The GUID in "N" format (32 hex digits, no dashes) gives each test its own folder.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mileto-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        /// <summary>Writes the file, making its folders, and returns its full path.</summary>
        public string File(string sRelativePath, byte[] content)
        {
            string sFull = System.IO.Path.Combine(Path, sRelativePath);
            // Creates any missing parent folders, so nested paths such as "a/b/c.png" work.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(sFull));
            System.IO.File.WriteAllBytes(sFull, content);
            return sFull;
        }

        public string Folder(string sRelativePath)
        {
            return Directory.CreateDirectory(System.IO.Path.Combine(Path, sRelativePath)).FullName;
        }

        public void Dispose()
        {
            // An IOException during cleanup is swallowed so it does not replace the test's own
            // outcome.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }

    public static class TestSupport
    {
        /// <summary>
        /// The AppStatus as the program's start builds it, for the given UI culture.
        /// </summary>
        public static AppStatus StartedStatus(string sUICulture)
        {
            AppStatus status = new AppStatus();
            status.Start(new CultureInfo(sUICulture));
            return status;
        }

        /// <summary>
        /// Polls until the condition holds, for changes that arrive from another thread.
        /// </summary>
        public static bool Eventually(Func<bool> condition)
        {
            // 100 tries 50 ms apart give about five seconds, and the check after the loop makes
            // 101 checks in all.
            for (int i = 0; i < 100; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>
        /// A real 8-bit RGB PNG of the given size, every pixel one grey level.
        /// </summary>
        public static byte[] Png(int iWidth, int iHeight)
        {
            MemoryStream raw = new MemoryStream();
            for (int y = 0; y < iHeight; y++)
            {
                // Each scanline starts with filter type 0 (none), followed by three bytes per
                // pixel.
                raw.WriteByte(0);
                for (int x = 0; x < iWidth * 3; x++)
                    raw.WriteByte(0x80);
            }
            MemoryStream compressed = new MemoryStream();
            // leaveOpen true keeps compressed readable after z is disposed, and disposing z is
            // what writes the last zlib bytes.
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                raw.WriteTo(z);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] header = new byte[13];
            BigEndian(header, 0, iWidth);
            BigEndian(header, 4, iHeight);
            // Bit depth 8 and colour type 2 (RGB); the last three bytes stay zero for default
            // compression and filter and no interlace.
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void BigEndian(byte[] buffer, int iOffset, int value)
        {
            // Writes the most significant byte first, so 300 becomes 00 00 01 2C.
            for (int i = 0; i < 4; i++)
                buffer[iOffset + i] = (byte)(value >> (24 - 8 * i));
        }

        private static void Chunk(Stream png, string sType, byte[] data)
        {
            byte[] length = new byte[4];
            BigEndian(length, 0, data.Length);
            png.Write(length);
            // The CRC covers the type and data but not the length, so those two are gathered into
            // one buffer.
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(sType).CopyTo(typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            png.Write(typeAndData);
            // Bitwise CRC-32 with the reflected polynomial, starting from all ones and
            // complemented at the end, as PNG requires.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] crcBytes = new byte[4];
            BigEndian(crcBytes, 0, (int)~crc);
            png.Write(crcBytes);
        }
    }
}
