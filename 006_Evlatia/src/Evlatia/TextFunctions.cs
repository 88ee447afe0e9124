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
    }
}
