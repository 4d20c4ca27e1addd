/*
 * Compresses and decompresses whole byte arrays in memory using the gzip format.
 */
using System.IO;
using System.IO.Compression;

namespace BELVOVEX.Tools.SystemTools
{
    public static class Compression
    {
        public static byte[] Compress(byte[] uncompressed)
        {
            var ms = new MemoryStream();
            // The gzip stream must be disposed before ToArray so that its final block and footer
            // reach the memory stream; ToArray still works on the closed memory stream.
            using (var gzip = new GZipStream(ms, CompressionMode.Compress))
            {
                gzip.Write(uncompressed, 0, uncompressed.Length);
            }

            return ms.ToArray();
        }

        public static byte[] Decompress(byte[] compressed)
        {
            var inputStream = new MemoryStream(compressed);
            using (var outputStream = new MemoryStream())
            {
                using (var compressedStream = new GZipStream(inputStream, CompressionMode.Decompress))
                {
                    // Reads the input to its end; data not in gzip format makes the read throw.
                    compressedStream.CopyTo(outputStream);
                    return outputStream.ToArray();
                }
            }
        }
    }
}
