using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace MoneylenderEntities3
{
    /// <summary>
    /// The password hash of a network user (NetworkUser.PassHash, 80 bytes): 16 random salt bytes
    /// followed by the SHA-512 of the salt and the password's UTF-8 bytes.
    /// </summary>
    public static class PasswordHasher
    {
        private const int SaltLength = 16;

        public static byte[] Hash(string password)
        {
            var salt = new byte[SaltLength];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            return salt.Concat(Digest(salt, password)).ToArray();
        }

        /// <summary>
        /// True when the hash was made from this password.
        /// </summary>
        public static bool Verify(string password, byte[] hash)
        {
            if (hash == null || hash.Length < SaltLength + 64)
                return false;
            return Digest(hash.Take(SaltLength).ToArray(), password).SequenceEqual(hash.Skip(SaltLength).Take(64));
        }

        private static byte[] Digest(byte[] salt, string password)
        {
            using (var sha = SHA512.Create())
                return sha.ComputeHash(salt.Concat(Encoding.UTF8.GetBytes(password)).ToArray());
        }
    }
}
