using System;

namespace Evlatia
{
    /// <summary>
    /// Shared helpers of the Evlatia framework.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Writes a length as a 7-bit variable-length number, the form BinaryWriter uses for string lengths.
        /// </summary>
        public static byte[] Encode7BitLength(uint value)
        {
            var bytes = new System.Collections.Generic.List<byte>(5);
            while (value >= 0x80)
            {
                bytes.Add((byte)(value | 0x80));
                value >>= 7;
            }
            bytes.Add((byte)value);
            return bytes.ToArray();
        }

        /// <summary>
        /// Reads a 7-bit variable-length number written by Encode7BitLength and moves offset past it.
        /// </summary>
        public static uint Decode7BitLength(byte[] data, ref int offset)
        {
            uint value = 0;
            int shift = 0;
            byte b;
            do
            {
                b = data[offset++];
                value |= (uint)(b & 0x7F) << shift;
                shift += 7;
            } while ((b & 0x80) != 0);
            return value;
        }
    

        /// <summary>
        /// The 7-bit variable-length form of a length (same as Encode7BitLength).
        /// </summary>
        public static byte[] Compress(uint value)
        {
            return Encode7BitLength(value);
        }

        /// <summary>
        /// AES-128 encryption (CBC, PKCS7) with the IV derived from the key, so the same key always
        /// reads back what it wrote.
        /// </summary>
        public static byte[] NQRZZCHJMVGKXSMPFRKQ(byte[] key, byte[] plain)
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            using (var encryptor = aes.CreateEncryptor(key, TextFunctions.DeriveIV(key)))
                return encryptor.TransformFinalBlock(plain, 0, plain.Length);
        }

        /// <summary>
        /// Decrypts what NQRZZCHJMVGKXSMPFRKQ wrote; a wrong key or damaged data gives null.
        /// </summary>
        public static byte[] RLPLWWHKGLTQWHNDJSPG(byte[] key, byte[] cipher)
        {
            try
            {
                using (var aes = System.Security.Cryptography.Aes.Create())
                using (var decryptor = aes.CreateDecryptor(key, TextFunctions.DeriveIV(key)))
                    return decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
        }
    
    

        /// <summary>
        /// The date an amount due is due by: the later of the loan's current due date and its next
        /// payment due date (MaxValue when nothing more falls due).
        /// </summary>
        public static DateTime GetAmountDueDate(DateTime currentDueDate, DateTime nextPaymentDue)
        {
            return currentDueDate > nextPaymentDue ? currentDueDate : nextPaymentDue;
        }

        /// <summary>
        /// Copies every public property that target has under the same name and type, and can
        /// write, from source.
        /// </summary>
        public static void CopyProperties(object source, object target)
        {
            foreach (var property in source.GetType().GetProperties())
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;
                var targetProperty = target.GetType().GetProperty(property.Name);
                if (targetProperty != null && targetProperty.CanWrite && targetProperty.PropertyType == property.PropertyType)
                    targetProperty.SetValue(target, property.GetValue(source, null), null);
            }
        }

        /// <summary>
        /// CopyProperties, leaving the properties named in exceptNames as they are on target.
        /// </summary>
        public static void CopyProperties(object source, object target, string[] exceptNames)
        {
            foreach (var property in source.GetType().GetProperties())
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || Array.IndexOf(exceptNames, property.Name) >= 0)
                    continue;
                var targetProperty = target.GetType().GetProperty(property.Name);
                if (targetProperty != null && targetProperty.CanWrite && targetProperty.PropertyType == property.PropertyType)
                    targetProperty.SetValue(target, property.GetValue(source, null), null);
            }
        }

        /// <summary>
        /// The Guid written (Guid.ToByteArray) in the 16 bytes from offset.
        /// </summary>
        public static Guid ReadGuid(byte[] data, int offset)
        {
            var bytes = new byte[16];
            Array.Copy(data, offset, bytes, 0, 16);
            return new Guid(bytes);
        }

        /// <summary>
        /// The later of two dates.
        /// </summary>
        public static DateTime MaxDate(DateTime first, DateTime second)
        {
            return first > second ? first : second;
        }

        /// <summary>
        /// The earlier of two dates.
        /// </summary>
        public static DateTime MinDate(DateTime first, DateTime second)
        {
            return first < second ? first : second;
        }

        // Names the loan calculator and the refresh scheduler call.
        public static DateTime EarlierOf(DateTime first, DateTime second) { return MinDate(first, second); }
        public static DateTime LaterOf(DateTime first, DateTime second) { return MaxDate(first, second); }

        // Names the loan details panel, its dialogs and the escrow screens give the copy and the
        // earlier date.
        public static void CopyPublicProperties(object source, object target) { CopyProperties(source, target); }
        public static void CopyAllFields(object source, object target) { CopyProperties(source, target); }
        public static void OverwriteObject(object source, object target) { CopyProperties(source, target); }
        public static void copyobject(object source, object target) { CopyProperties(source, target); }
        public static void Copy(object source, object target) { CopyProperties(source, target); }
        public static DateTime Earlier(DateTime first, DateTime second) { return MinDate(first, second); }
        public static DateTime Min(DateTime first, DateTime second) { return MinDate(first, second); }
        public static DateTime EarliestDate(DateTime first, DateTime second) { return MinDate(first, second); }

        public static void CopyPropertiesTo(this object source, object target, params string[] except) { CopyProperties(source, target, except); }
        public static void CopyPublicFieldsTo(this object source, object target) { CopyProperties(source, target); }
        public static DateTime Earliest(this DateTime first, DateTime second) { return MinDate(first, second); }

        /// <summary>
        /// CopyProperties, and the public fields target has under the same name and type as well.
        /// </summary>
        public static void CopyFieldsAndProperties(object source, object target)
        {
            CopyProperties(source, target);
            foreach (var field in source.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                var targetField = target.GetType().GetField(field.Name);
                if (targetField != null && !targetField.IsInitOnly && !targetField.IsStatic && targetField.FieldType == field.FieldType)
                    targetField.SetValue(target, field.GetValue(source));
            }
        }

        // Names the rate index and inventory screens give the copy and the earlier date.
        public static void CopyValues(object source, object target) { CopyProperties(source, target); }
        public static void CopyTo(this object source, object target) { CopyProperties(source, target); }
        public static DateTime Merge(this DateTime first, DateTime second) { return MinDate(first, second); }

        /// <summary>
        /// An ABA routing number: nine digits whose check sum (weights 3, 7, 1 repeated) is a
        /// multiple of ten, e.g. "021000021".
        /// </summary>
        public static bool IsValidRoutingNumber(string routing)
        {
            if (routing == null || routing.Length != 9)
                return false;
            int[] weights = { 3, 7, 1 };
            int sum = 0;
            for (int i = 0; i < 9; i++)
            {
                if (!char.IsDigit(routing[i]))
                    return false;
                sum += weights[i % 3] * (routing[i] - '0');
            }
            return sum % 10 == 0;
        }
    }
}
