/*
 * Encrypts and decrypts text with a symmetric algorithm. The key and IV strings may have any length:
 * their bytes are derived with SHA-256 and cut to the algorithm's key and block size. Cipher text is Base64.
 * Decrypting a null or empty text gives an empty text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BELVOVEX.Tools.Security
{
    /// <summary>
    /// Each call builds a fresh algorithm from the chosen type and both strings, wraps it in an
    /// encryptor or decryptor, and passes the bytes through Transform. Text is UTF-8 on both sides.
    /// Decrypting needs the same type, key and IV, since Derive gives the same bytes only for the
    /// same strings.
    /// </summary>
    public class Encryption
    {
        private readonly EncryptionType type;

        public Encryption(EncryptionType type)
        {
            this.type = type;
        }

        public string EncryptText(string plainText, string key, string iv)
        {
            using (SymmetricAlgorithm algorithm = CreateAlgorithm(key, iv))
            using (ICryptoTransform transform = algorithm.CreateEncryptor())
            {
                // A null plain text is encrypted like an empty one, giving a single padded block.
                byte[] data = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                return Convert.ToBase64String(Transform(transform, data));
            }
        }

        public string DecryptText(string cipherText, string key, string iv)
        {
            if (string.IsNullOrEmpty(cipherText))
                return string.Empty;
            using (SymmetricAlgorithm algorithm = CreateAlgorithm(key, iv))
            using (ICryptoTransform transform = algorithm.CreateDecryptor())
            {
                // Text that is not Base64 throws FormatException; a mismatched key or IV can throw
                // a CryptographicException when the padding is checked.
                byte[] data = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(Transform(transform, data));
            }
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] data)
        {
            using (var ms = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block, so ms is read only
                // after this block closes.
                using (var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                {
                    cs.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }

        private SymmetricAlgorithm CreateAlgorithm(string key, string iv)
        {
            SymmetricAlgorithm algorithm;
            switch (type)
            {
                case EncryptionType.Rijndael:
                    algorithm = new RijndaelManaged { BlockSize = 256, KeySize = 256 };
                    break;
                case EncryptionType.DES:
                    algorithm = new DESCryptoServiceProvider();
                    break;
                default:
                    algorithm = new AesManaged { KeySize = 256 };
                    break;
            }
            // CBC and PKCS7 are set for every type, after the size changes above, so the key and
            // IV lengths derived below match those sizes.
            algorithm.Mode = CipherMode.CBC;
            algorithm.Padding = PaddingMode.PKCS7;
            // Key size in bytes: 256 bits take all 32 bytes of the hash, and DES's 64 bits take
            // the first 8.
            algorithm.Key = Derive(key, algorithm.KeySize / 8);
            algorithm.IV = Derive(iv, algorithm.BlockSize / 8);
            return algorithm;
        }

        private static byte[] Derive(string text, int length)
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                byte[] result = new byte[length];
                // length is at most 32 here, because no key or block size above exceeds 256 bits,
                // so the copy stays within the hash.
                Array.Copy(hash, result, length);
                return result;
            }
        }
    }
}
