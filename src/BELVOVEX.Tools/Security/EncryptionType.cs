/*
 * Symmetric algorithms offered by Encryption: Default is AES (128-bit block, 256-bit key),
 * Rijndael is Rijndael with a 256-bit block and key, DES is single DES.
 */
namespace BELVOVEX.Tools.Security
{
    public enum EncryptionType
    {
        Default,
        Rijndael,
        DES
    }
}
