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
        /// A random string of the given length drawn from the kind of characters given.
        /// </summary>
        public static string RandomString(int length, RandomStringTypes types)
        {
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            const string digits = "0123456789";
            const string symbols = "!#$%&()*+-./:;<=>?@[]^_{|}~";
            string chars;
            switch (types)
            {
                case RandomStringTypes.AlphaOnly: chars = letters; break;
                case RandomStringTypes.NumbersOnly: chars = digits; break;
                case RandomStringTypes.AlphanumericOnly: chars = letters + digits; break;
                case RandomStringTypes.AlphanumericAndSymbols: chars = letters + digits + symbols; break;
                default: chars = letters + digits + symbols + " \"'`,"; break;
            }
            var random = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(random);
            var result = new StringBuilder(length);
            foreach (byte b in random)
                result.Append(chars[b % chars.Length]);
            return result.ToString();
        }

        private static readonly string[] s_ones = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten",
            "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        private static readonly string[] s_tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };
        private static readonly string[] s_thousands = { "", " Thousand", " Million", " Billion", " Trillion" };

        /// <summary>
        /// The whole part of an amount in English words, e.g. 1234.56 gives "One Thousand Two
        /// Hundred Thirty-Four".
        /// </summary>
        public static string NumToWord(double amount)
        {
            long whole = (long)Math.Abs(amount);
            if (whole == 0)
                return s_ones[0];
            string words = "";
            for (int group = 0; whole > 0; group++, whole /= 1000)
            {
                int part = (int)(whole % 1000);
                if (part == 0)
                    continue;
                string text = part >= 100 ? s_ones[part / 100] + " Hundred" : "";
                int rest = part % 100;
                if (rest > 0)
                    text += (text.Length > 0 ? " " : "") + (rest < 20 ? s_ones[rest] : s_tens[rest / 10] + (rest % 10 > 0 ? "-" + s_ones[rest % 10] : ""));
                words = text + s_thousands[group] + (words.Length > 0 ? " " + words : "");
            }
            return words;
        }

        /// <summary>
        /// The fraction of an amount as written on a check, e.g. 1234.56 with precision 2 gives
        /// "56/100".
        /// </summary>
        public static string MoneyFractionToWord(double amount, int precision)
        {
            long scale = (long)Math.Pow(10, precision);
            long fraction = (long)Math.Round(Math.Abs(amount) * scale) % scale;
            return fraction.ToString(new string('0', precision)) + "/" + scale;
        }

        /// <summary>
        /// An amount as written on a check, e.g. 1234.56 gives "One Thousand Two Hundred
        /// Thirty-Four and 56/100".
        /// </summary>
        public static string AmountToWords(double amount)
        {
            double rounded = Math.Round(Math.Abs(amount), 2);
            return NumToWord(rounded) + " and " + MoneyFractionToWord(rounded, 2);
        }

        public static string MoneyText(this double amount)
        {
            return AmountToWords(amount);
        }

        /// <summary>
        /// A byte count with a 1024-step unit, e.g. 512 gives "512 bytes" and 1536 gives "1.5 KB".
        /// </summary>
        public static string EngineeringSpace(this long bytes)
        {
            string[] units = { "KB", "MB", "GB", "TB" };
            if (Math.Abs(bytes) < 1024)
                return bytes + " bytes";
            double size = bytes;
            int unit = -1;
            while (Math.Abs(size) >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return size.ToString("0.#") + " " + units[unit];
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

        /// <summary>
        /// The digits of a text only, e.g. "123-45-6789" gives "123456789".
        /// </summary>
        public static string Digits(string text) => NormalizeDigits(text);

        /// <summary>
        /// A number safe to print: its last four digits after four stars, e.g. "123-45-6789" gives
        /// "****6789"; no digits give "".
        /// </summary>
        public static string GetSafeSSN(string text)
        {
            string digits = NormalizeDigits(text);
            return digits.Length == 0 ? "" : "****" + digits.Substring(Math.Max(0, digits.Length - 4));
        }

        /// <summary>
        /// The whole part of an amount as written on a check (see NumToWord).
        /// </summary>
        public static string WriteCurrencyAsText(double amount) => NumToWord(amount);

        /// <summary>
        /// The fraction of an amount as written on a check (see MoneyFractionToWord).
        /// </summary>
        public static string WriteCurrencyFractionOnlyAsText(double amount, int precision) => MoneyFractionToWord(amount, precision);
        private static readonly Random s_random = new Random();

        /// <summary>
        /// The program's shared pseudo-random generator (delays, sample values).
        /// </summary>
        public static Random GetSharedRandom() => s_random;
        public static Random Random => s_random;

        /// <summary>
        /// The words of a search text, lower-cased: "Smith  Auto" gives { "smith", "auto" }; empty or
        /// null text gives none.
        /// </summary>
        public static string[] GetSearchTerms(string text)
        {
            return (text ?? "").ToLowerInvariant().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The words of a search text (GetSearchTerms), under the name the loan picker gives them.
        /// </summary>
        public static string[] Words(string text) => GetSearchTerms(text);

        /// <summary>
        /// The 16-byte key a password unlocks (GetKeyBytes), as a network user's record keeps it.
        /// </summary>
        public static byte[] Encode(string password) => GetKeyBytes(password);

        /// <summary>
        /// A phone number that can be dialled: at least ten digits, e.g. "(555) 987-6543".
        /// </summary>
        public static bool IsValidPhone(string phone)
        {
            return NormalizeDigits(phone ?? "").Length >= 10;
        }

        /// <summary>
        /// A text as an ACH (NACHA) file may carry it: upper case, printable ASCII only; null gives "".
        /// </summary>
        public static string ToAchText(string text)
        {
            var ach = new StringBuilder();
            foreach (char c in (text ?? "").ToUpperInvariant())
            {
                if (c >= ' ' && c <= '~')
                    ach.Append(c);
            }
            return ach.ToString();
        }
    }
}
