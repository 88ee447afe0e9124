using System;
using System.Security.Cryptography;
using System.Text;

namespace Evlatia
{
    /// <summary>
    /// Text, key and hash helpers of the Evlatia framework.
    /// </summary>
    public static class TextFunctions
    {
        /// <summary>
        /// A 16-byte hash of data (MD5), used as an AES-128 key or signature.
        /// </summary>
        public static byte[] Hash(byte[] data)
        {
            using (var md5 = MD5.Create())
                return md5.ComputeHash(data);
        }

        /// <summary>
        /// The 16-byte key made from a password or other text.
        /// </summary>
        public static byte[] GetKeyBytes(string text)
        {
            return Hash(Encoding.UTF8.GetBytes(text ?? ""));
        }

        /// <summary>
        /// Only the digits of the text, e.g. "4111-1111 1111" becomes "411111111111"; null gives "".
        /// </summary>
        public static string NormalizeDigits(string text)
        {
            var digits = new StringBuilder();
            foreach (char c in text ?? "")
                if (c >= '0' && c <= '9') digits.Append(c);
            return digits.ToString();
        }

        /// <summary>
        /// The reply a task gets when its request is not answered in time (TaskSignals.ErrorSignal).
        /// </summary>
        public static readonly byte[] s_timeOutBytes = Evlatia.Network.TaskSignals.ErrorSignal;

        /// <summary>
        /// The 16-byte key made from other key or password bytes.
        /// </summary>
        public static byte[] GetKeyBytes(byte[] data)
        {
            return Hash(data);
        }

        /// <summary>
        /// The 16-byte initialisation vector that goes with a key (reversed by the callers that
        /// want it so).
        /// </summary>
        public static byte[] DeriveIV(byte[] key)
        {
            return Hash(key);
        }

        /// <summary>
        /// The 16-byte hash of a text (UTF-8) or of bytes.
        /// </summary>
        public static byte[] QNRLHSSDCXVNBTKLMWCG(string text)
        {
            return GetKeyBytes(text);
        }

        public static byte[] QNRLHSSDCXVNBTKLMWCG(byte[] data)
        {
            return Hash(data);
        }

        /// <summary>
        /// The 16-byte key made from a password hash.
        /// </summary>
        public static byte[] DDWMNDLSBPNZGKLSBQHC(byte[] hash)
        {
            return GetKeyBytes(hash);
        }

        /// <summary>
        /// The UTF-8 bytes of the text, each rotated left by one bit (0x81 becomes 0x03).
        /// </summary>
        public static byte[] RotateLeft(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)((bytes[i] << 1) | (bytes[i] >> 7));
            return bytes;
        }

        private static readonly object xorShiftLock = new object();
        private static uint xorShiftState = (uint)Guid.NewGuid().GetHashCode() | 1;

        /// <summary>
        /// count pseudo-random bytes from a shared xorshift generator, seeded at random once per run.
        /// </summary>
        public static byte[] XorShift(int count)
        {
            var bytes = new byte[count];
            lock (xorShiftLock)
            {
                for (int i = 0; i < count; i++)
                {
                    xorShiftState ^= xorShiftState << 13;
                    xorShiftState ^= xorShiftState >> 17;
                    xorShiftState ^= xorShiftState << 5;
                    bytes[i] = (byte)xorShiftState;
                }
            }
            return bytes;
        }

        /// <summary>
        /// count bytes from the cryptographic random generator, e.g. a fresh challenge.
        /// </summary>
        public static byte[] GenerateRandomBytes(int count)
        {
            var bytes = new byte[count];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return bytes;
        }
    }
}
