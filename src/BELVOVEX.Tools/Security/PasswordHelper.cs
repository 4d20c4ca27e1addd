/*
 * Turns a password into the hash stored for a user: SHA-256 of its UTF-8 bytes, as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BELVOVEX.Tools.Security
{
    public static class PasswordHelper
    {
        public static string GetPasswordHash(string password)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password)));
            }
        }
    }
}
