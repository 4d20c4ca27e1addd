/*
 * Checks the text helpers: phonetic comparison and search of names, RTF escaping, e-mail detection
 * within text, and gzip compression of strings and bytes. A heavy parallel run of the phonetic
 * comparison would expose any state shared between threads.
 */
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BELVOVEX.Tools.Text;
using Xunit;

namespace TALDAREN.Tests.BELVOVEXTools
{
    public class TextTests
    {
        [Fact]
        public void PhoneticMatchesNamesThatSoundAlike()
        {
            Assert.True(Phonetic.IsEqual("Meier", "Mayer"));
            Assert.True(Phonetic.IsEqual("Müller", "Mueller"));
            Assert.False(Phonetic.IsEqual("Müller", "Schmidt"));
            // Contains matches one word of a longer name, here spelled with f in place of ph.
            Assert.True(Phonetic.Contains("Hans Philipp Meyer", "filip"));
            // After a pair coded together (tz) a hyphen is coded, and so is the letter after it.
            Assert.True(Phonetic.Contains("Schütz-Meier", "Meier"));
            Assert.False(Phonetic.IsEqual("Schütz-Meier", "Schütz-Beier"));
        }

        [Fact]
        public void PhoneticCodesAlikeOnSeveralThreads()
        {
            int wrong = 0;
            // Runs 20000 comparisons on pooled threads, alternating between two pairs that must
            // match; Interlocked counts any miss.
            Parallel.For(0, 20000, i =>
            {
                if (!Phonetic.IsEqual(i % 2 == 0 ? "Fritz Schulz" : "Anna Meier", i % 2 == 0 ? "Fritz Schultz" : "Ana Mayer"))
                    Interlocked.Increment(ref wrong);
            });
            Assert.Equal(0, wrong);
        }

        [Fact]
        public void RtfEscapesAndWrapsOnce()
        {
            string rtf = Rtf.ConvertTextIntoRtf(@"Größe {a\b}");
            Assert.StartsWith("{\\rtf1", rtf);
            Assert.EndsWith("}", rtf);
            // Non-ASCII letters become hex escapes of their code, and braces and backslashes get a
            // leading backslash.
            Assert.Contains(@"Gr\'f6\'dfe \{a\\b\}", rtf);
            // The text is wrapped only once: the escaped closing brace is followed by a line break
            // and the document's single closing brace.
            Assert.EndsWith(@"\}" + System.Environment.NewLine + "}", rtf);
        }

        [Fact]
        public void EmailCheckFindsAnAddressInText()
        {
            Assert.True(Check.IsEmail("an: max.mustermann@bau-firma.de"));
            Assert.False(Check.IsEmail("max.mustermann(at)bau-firma.de"));
            Assert.False(Check.IsEmail(null));
        }

        [Fact]
        public void TextCompressionRoundTripsWithEitherEncoding()
        {
            const string text = "Baustelle Süd – Übergabe";
            Assert.Equal(text, Compression.Decompress<Encoding>(Compression.Compress<Encoding>(text)));
            byte[] gz = Compression.Compress(text, Encoding.Unicode);
            // 0x1f is the first byte of a gzip header, so the UTF-16 bytes of the string are
            // gzip-compressed.
            Assert.Equal(0x1f, gz[0]);
            Assert.Equal(text, Compression.Decompress(gz, Encoding.Unicode));
        }

        [Fact]
        public void ByteCompressionRoundTripsAndRejectsPlainData()
        {
            var data = new byte[5000];
            // A repeating pattern of seven values compresses well below its 5000 bytes.
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i % 7);
            byte[] gz = BELVOVEX.Tools.SystemTools.Compression.Compress(data);
            Assert.True(gz.Length < data.Length);
            Assert.Equal(data, BELVOVEX.Tools.SystemTools.Compression.Decompress(gz));
            // Plain bytes without a gzip header must make Decompress throw.
            Assert.ThrowsAny<System.Exception>(() => BELVOVEX.Tools.SystemTools.Compression.Decompress(data));
        }
    }
}
