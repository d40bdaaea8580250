/*
 * Hashing helpers: a salted PBKDF2 password hash packed into one self-describing string, and a
 * lowercase hex MD5 digest of a file's contents.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Lormezo.Core.Utilities
{
    public static class Hasher
    {
        private const int Iterations = 100000;

        public static String Hash(String password)
        {
            // Each call uses a fresh random 20-byte salt, so hashing the same password twice gives
            // different strings.
            using (Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, 20, Iterations))
            {
                String pw = Convert.ToBase64String(deriveBytes.GetBytes(25));
                String salt = Convert.ToBase64String(deriveBytes.Salt);
                // The format is iterations.salt.hash, with the salt and the 25-byte hash in
                // Base64. Base64 has no dots, so splitting on "." yields exactly three parts.
                return Iterations + "." + salt + "." + pw;
            }
        }

        public static string GetFileHash(string filename)
        {
            // Returns null when the file does not exist.
            if (File.Exists(filename))
            {
                using (var stream = File.OpenRead(filename))
                {
                    MD5 md5 = new MD5CryptoServiceProvider();
                    byte[] hash = md5.ComputeHash(stream);
                    return BitConverter.ToString(hash).Replace("-", "").ToLower();
                }
            }

            return null;
        }
    }
}
