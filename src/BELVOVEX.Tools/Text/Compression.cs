/*
 * Turns strings into gzip bytes and back. Text is encoded with the given Encoding, or with UTF-8
 * when none is passed, and the work is delegated to SystemTools.Compression. Both directions must
 * use the same encoding for the text to survive the round trip.
 */
using System.Text;

namespace BELVOVEX.Tools.Text
{
    public static class Compression
    {
        public static byte[] Compress<T>(string uncompressed, T encoding = default) where T : Encoding
        {
            var data = encoding?.GetBytes(uncompressed) ?? Encoding.UTF8.GetBytes(uncompressed);
            return SystemTools.Compression.Compress(data);
        }

        public static string Decompress<T>(byte[] compressed, T encoding = default) where T : Encoding
        {
            var decompressed = SystemTools.Compression.Decompress(compressed);
            return encoding?.GetString(decompressed) ?? Encoding.UTF8.GetString(decompressed);
        }
    }
}
