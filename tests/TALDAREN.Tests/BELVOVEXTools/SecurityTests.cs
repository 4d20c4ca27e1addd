/*
 * Round-trips text through each EncryptionType with one key and IV pair. Decryption uses a second
 * instance, so nothing kept by the encrypting instance is needed. The CRC32 is checked against the
 * standard check value for the ASCII digits one to nine.
 */
using System.Text;
using BELVOVEX.Tools.Security;
using Xunit;

namespace TALDAREN.Tests.BELVOVEXTools
{
    public class SecurityTests
    {
        [Theory]
        [InlineData(EncryptionType.Default)]
        [InlineData(EncryptionType.Rijndael)]
        [InlineData(EncryptionType.DES)]
        public void EncryptText_RoundTripsThroughDecryptText(EncryptionType type)
        {
            var enc = new Encryption(type);
            string cipher = enc.EncryptText("Geheimes Passwort äöü", "<ENCRYPTION_KEY>", "<ENCRYPTION_IV>");

            Assert.NotEqual("Geheimes Passwort äöü", cipher);
            Assert.Equal("Geheimes Passwort äöü", new Encryption(type).DecryptText(cipher, "<ENCRYPTION_KEY>", "<ENCRYPTION_IV>"));
            // A null cipher decrypts to an empty string instead of failing.
            Assert.Equal(string.Empty, enc.DecryptText(null, "<ENCRYPTION_KEY>", "<ENCRYPTION_IV>"));
        }

        [Fact]
        public void ComputeChecksum_IsStandardCrc32()
        {
            Assert.Equal(0xCBF43926u, new CRC32().ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
