/*
 * Holds a table schema as four parallel per-field lists (names, types, storage lengths, index
 * types) and converts rows between DataRow objects and three encodings. A schema comes from bytes
 * via ReadSchema, from a type's read/write properties via reflection, or from AddField calls, and
 * GetSchemaBytes writes the layout ReadSchema reads. Fixed-width rows hold a 2-byte table id, a
 * deleted-flag byte, then each field at its storage length, and Length tracks that total. Packed
 * rows give Text, Unicode and Binary a 4-byte length prefix instead, and the JSON form writes
 * every value as a quoted string.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable CS1591

public partial class DataTable
{

    #region Fields
    private string _name;
    private Int16 _id;
    /// <summary>
    /// The four lists are parallel: AddField and ReadSchema add to all of them together, so one
    /// index names the same field in each.
    /// </summary>
    private List<string> _fieldNames;
    private List<MineDex.FieldTypes> _fieldTypes;
    /// <summary>
    /// Holds storage bytes, not declared lengths: a Unicode field declared as 10 characters stores
    /// 40 here.
    /// </summary>
    private List<int> _fieldLengths;
    private List<MineDex.IndexTypes> _indexTypes;
    /// <summary>
    /// Size of one fixed-width row: 3 header bytes plus the sum of _fieldLengths, kept current by
    /// CalculateLength.
    /// </summary>
    private int _length;
    /// <summary>
    /// Index of the last field of type Key; stays 0 when no field has that type.
    /// </summary>
    private int _keyField;
    private bool _isTemporary;
    /// <summary>
    /// Position just past the schema when the table was built from bytes, so a caller can go on
    /// reading the same buffer there.
    /// </summary>
    public int EndOffset;

    public bool IsTemporary
    {
        get
        {
            return _isTemporary;
        }
        set
        {
            _isTemporary = value;
        }
    }

    public Int16 ID
    {
        get { return _id; }
    }

    /// <summary>
    /// The id is written into the schema by GetSchemaBytes and into bytes 0-1 of every row by
    /// WriteRow.
    /// </summary>
    public void SetID(Int16 id)
    {
        _id = id;
    }
    #endregion


    public DataTable()
    {
        _name = "";
        _id = -1;
        _keyField = 0;

        _fieldNames = new List<string>();
        _fieldTypes = new List<MineDex.FieldTypes>();
        _fieldLengths = new List<int>();
        _indexTypes = new List<MineDex.IndexTypes>();
    }

    public DataTable(string name)
    {
        _name = name;

        _fieldNames = new List<string>();
        _fieldTypes = new List<MineDex.FieldTypes>();
        _fieldLengths = new List<int>();
        _indexTypes = new List<MineDex.IndexTypes>();
    }

    /// <summary>
    /// Reads the schema at offset; an empty array leaves the table with no fields and EndOffset
    /// equal to offset.
    /// </summary>
    public DataTable(byte[] data, int offset = 0)
    {
        _fieldNames = new List<string>();
        _fieldTypes = new List<MineDex.FieldTypes>();
        _fieldLengths = new List<int>();
        _indexTypes = new List<MineDex.IndexTypes>();


        EndOffset = ReadSchema(data, offset);
    }

    /// <summary>
    /// Each property with both getter and setter becomes a field, in GetProperties order. A
    /// FieldAttribute can set type, length and index type, or exclude the property. Without one the
    /// type comes from GetFieldTypeFor with length 0, so a Text or Binary field then gets zero
    /// bytes of fixed-width storage.
    /// </summary>
    public DataTable(Type type) : this(type.Name)
    {
        foreach (PropertyInfo property in type.GetProperties())
        {
            if (property.CanRead && property.CanWrite)
            {
                bool exclude = false;
                FieldAttribute attribute = null;
                // Any exception while reading attributes is treated the same as having no
                // attribute.
                try
                {
                    if (property.GetCustomAttributes(typeof(FieldAttribute), false) != null &&
                        property.GetCustomAttributes(typeof(FieldAttribute), false).Length > 0)
                    {
                        // Only the first FieldAttribute found on the property is used.
                        attribute =
                            (FieldAttribute) property.GetCustomAttributes(typeof(FieldAttribute), false)[0];
                    }
                    else
                    {
                        attribute = null;
                    }
                }
                catch
                {
                    attribute = null;
                }

                MineDex.FieldTypes fieldType = MineDex.FieldTypes.Boolean;
                MineDex.IndexTypes indexType = MineDex.IndexTypes.None;
                int length = 0;

                if (attribute != null)
                {
                    fieldType = attribute.FieldType;
                    if (attribute.Exclude)
                    {
                        exclude = true;
                    }

                    length = attribute.Length;
                    indexType = attribute.IndexType;
                }
                else
                {
                    fieldType = GetFieldTypeFor(property.PropertyType);
                    indexType = MineDex.IndexTypes.None;
                    length = 0;
                }

                if (!exclude)
                {
                    AddField(property.Name, fieldType, indexType, length);
                }
            }
        }
    }

    public int FieldCount
    {
        get { return _fieldNames.Count(); }
    }

    public int KeyField
    {
        get { return _keyField; }
    }

    /// <summary>
    /// Reads a name (1-byte length plus ASCII), an Int16 id and an Int32 field count. Each field
    /// then adds its name, a type byte, an Int32 storage length and an index-type byte. Example:
    /// table "T" with one Int32 field "A" uses 2+2+4 header bytes plus 2+1+4+1 field bytes, so it
    /// returns offset+16. Fields are added to the existing lists.
    /// </summary>
    public int ReadSchema(byte[] data, int offset)
    {
        //check for new file
        int position = offset;

        if (data.Length != 0)
        {
            _name = ReadShortString(data, ref position);
            _id = BitConverter.ToInt16(data, position);
            position += 2;

            int fieldCount = BitConverter.ToInt32(data, position);
            position += 4;

            //fields
            for (int index = 0; index < fieldCount; index++)
            {
                _fieldNames.Add(ReadShortString(data, ref position));

                MineDex.FieldTypes fieldType = (MineDex.FieldTypes) data[position++];

                // If several fields have type Key, the last one becomes the key field.
                if (fieldType == MineDex.FieldTypes.Key)
                {
                    //Primary key
                    _keyField = index;
                }

                _fieldTypes.Add(fieldType);
                // Stored lengths are already storage lengths, as GetSchemaBytes writes them, so
                // GetStorageLength is not applied again.
                _fieldLengths.Add(BitConverter.ToInt32(data, position));
                position += 4;
                _indexTypes.Add((MineDex.IndexTypes) data[position++]);
            }
        }

        // Runs even for empty data, so Length is at least 3.
        CalculateLength();
        return position;
    }

    /// <summary>
    /// Writes fields in the same order ReadSchema reads them. BitConverter uses the machine's byte
    /// order, and each name's length prefix is a single byte.
    /// </summary>
    public byte[] GetSchemaBytes()
    {
        byte[] result = new byte[0];
        byte[] text = System.Text.Encoding.ASCII.GetBytes(_name);
        result = Concat(result, new[] {(byte) text.Length});
        result = Concat(result, text);
        result = Concat(result, BitConverter.GetBytes(_id));
        result = Concat(result, BitConverter.GetBytes(_fieldNames.Count()));

        for (int index = 0; index < _fieldNames.Count(); index++)
        {
            //fields
            text = System.Text.Encoding.ASCII.GetBytes(_fieldNames[index]);
            result = Concat(result, new[] {(byte) text.Length});
            result = Concat(result, text);
            result = Concat(result, new[] {(byte) _fieldTypes[index]});
            result = Concat(result, BitConverter.GetBytes(_fieldLengths[index]));
            result = Concat(result, new[] {(byte) _indexTypes[index]});
        }

        return result;
    }

    /// <summary>
    /// Returns -1 when no field has exactly this name.
    /// </summary>
    public int GetFieldIndex(string fieldName)
    {
        return _fieldNames.IndexOf(fieldName);
    }

    /// <summary>
    /// Expects WriteRow's layout: bytes 0-1 hold the table id, which is not checked, byte 2 is the
    /// deleted flag, and field data starts at byte 3. If any field fails to decode, the whole row
    /// comes back as null rather than a partial row.
    /// </summary>
    public DataRow ReadRow(byte[] data)
    {
        if (data == null)
        {
            return null;
        }

        DataRow row = new DataRow(this);
        row.IsDeleted = data[2] == 1;
        int position = 3;

        for (int index = 0; index < _fieldNames.Count(); index++)
        {
            try
            {
                row[index] = ReadValue(data, ref position,
                    _fieldTypes[index], _fieldLengths[index]);
            }
            catch
            {
                return null;
            }
        }

        return row;
    }

    /// <summary>
    /// Starts with the table id and deleted flag, then appends each field at its storage length.
    /// Because WriteValue pads or truncates to that length, the result is Length bytes long.
    /// </summary>
    public byte[] WriteRow(DataRow row)
    {
        byte[] result = new byte[3];
        Array.Copy(BitConverter.GetBytes(_id), result, 2);
        result[2] = (byte) (row.IsDeleted ? 1 : 0);

        for (int index = 0; index < _fieldNames.Count(); index++)
        {
            result = Concat(result, WriteValue(row[index],
                _fieldTypes[index], _fieldLengths[index]));
        }

        return result;
    }

    /// <summary>
    /// Decodes one value at position and advances position by the bytes it used. length matters
    /// only for Text, Unicode and Binary. An unknown type returns null without advancing.
    /// </summary>
    public static object ReadValue(byte[] data, ref int position, MineDex.FieldTypes fieldType,
        int length)
    {
        object value = null;
        switch (fieldType)
        {
            case MineDex.FieldTypes.Byte:
                value = data[position];
                position += 1;
                break;
            case MineDex.FieldTypes.Boolean:
                // Only 255, which WriteValue writes for true, reads as true; any other byte reads
                // as false.
                value = data[position] == 255;
                position += 1;
                break;
            case MineDex.FieldTypes.Double:
                value = BitConverter.ToDouble(data, position);
                position += 8;
                break;
            case MineDex.FieldTypes.Decimal:
                int[] bits = new int[4];
                // The 16 bytes are the four ints of Decimal.GetBits, in the order WriteValue
                // copies them.
                Buffer.BlockCopy(data, position, bits, 0, 16);
                value = new Decimal(bits);
                position += 16;
                break;
            case MineDex.FieldTypes.DateTime:
                // Only ticks are stored, so the DateTime read back has Kind Unspecified.
                value = new DateTime(BitConverter.ToInt64(data, position));
                position += 8;
                break;
            case MineDex.FieldTypes.Int64:
                value = BitConverter.ToInt64(data, position);
                position += 8;
                break;
            case MineDex.FieldTypes.Int16:
                value = BitConverter.ToInt16(data, position);
                position += 2;
                break;
            case MineDex.FieldTypes.Int32:
                value = BitConverter.ToInt32(data, position);
                position += 4;
                break;
            case MineDex.FieldTypes.Text:
                value = ReadText(data, position, length);
                position += length;
                break;
            case MineDex.FieldTypes.Unicode:
                value = ReadUnicode(data, position, length);
                position += length;
                break;
            case MineDex.FieldTypes.Binary:
                byte[] binary = new byte[length];
                Array.Copy(data, position, binary, 0, length);
                position += length;
                value = binary;
                break;
            case MineDex.FieldTypes.Key:
            case MineDex.FieldTypes.ForeignKey:
            case MineDex.FieldTypes.Guid:
                byte[] guidBytes = new byte[16];
                Array.Copy(data, position, guidBytes, 0, guidBytes.Length);
                position += guidBytes.Length;
                value = new Guid(guidBytes);
                break;
            default:
                value = null;
                break;
        }

        return value;
    }

    /// <summary>
    /// Encodes one value at its fixed storage width. A null becomes the type's zero, false, empty
    /// text, empty bytes or DateTime.MinValue. Key, ForeignKey and Guid have no null default, so
    /// for them value must be a boxed Guid.
    /// </summary>
    public static byte[] WriteValue(object value, MineDex.FieldTypes fieldType, int length)
    {
        byte[] result;
        switch (fieldType)
        {
            case MineDex.FieldTypes.Byte:
                if (value == null)
                {
                    value = (byte) 0;
                }

                // Unboxing needs an exact boxed byte; the catch retries for a boxed int, where 300
                // becomes 44 because the cast keeps only the low 8 bits.
                try
                {
                    result = new byte[] {(byte) value};
                }
                catch
                {
                    result = new byte[] {(byte) (int) value};
                }

                break;
            case MineDex.FieldTypes.Boolean:
                if (value == null)
                {
                    value = false;
                }

                if ((bool) value)
                {
                    result = new byte[] {255};
                }
                else
                {
                    result = new byte[1];
                }

                break;
            case MineDex.FieldTypes.Double:
                if (value == null)
                {
                    value = 0.0;
                }

                // Strings are parsed with the current culture; text that does not parse gives 0,
                // since TryParse sets its output to 0.
                if (value.GetType() == typeof(string))
                {
                    double parsedDouble = 0;
                    Double.TryParse((string) value, out parsedDouble);
                    value = parsedDouble;
                }

                result = BitConverter.GetBytes((double) value);
                break;
            case MineDex.FieldTypes.Decimal:
                if (value == null)
                {
                    value = decimal.Zero;
                }

                if (value.GetType() == typeof(string))
                {
                    decimal parsedDecimal;
                    Decimal.TryParse((string) value, out parsedDecimal);
                    value = parsedDecimal;
                }

                // Convert.ToDecimal also accepts other boxed numeric types, such as an int or a
                // double.
                int[] bits = Decimal.GetBits(Convert.ToDecimal(value));
                result = new byte[16];
                Buffer.BlockCopy(bits, 0, result, 0, 16);
                break;
            case MineDex.FieldTypes.DateTime:
                if (value == null)
                {
                    value = DateTime.MinValue;
                }

                result = BitConverter.GetBytes(((DateTime) value).Ticks);
                break;
            case MineDex.FieldTypes.Int64:
                if (value == null)
                {
                    value = 0L;
                }

                // Unboxing needs a boxed Int64 exactly; unlike the Int32 case, no numeric
                // conversion is tried. The Int16 case below has the same rule.
                result = BitConverter.GetBytes((Int64) value);
                break;
            case MineDex.FieldTypes.Int16:
                if (value == null)
                {
                    value = (Int16) 0;
                }

                result = BitConverter.GetBytes((Int16) value);
                break;
            case MineDex.FieldTypes.Int32:
                if (value == null)
                {
                    value = 0;
                }

                // Convert.ToInt32 also accepts other numeric types and numeric strings.
                result = BitConverter.GetBytes(Convert.ToInt32(value));
                break;
            case MineDex.FieldTypes.Text:
                if (value == null)
                {
                    value = "";
                }

                // Any object is written through ToString, cut or zero-padded to length by
                // WriteText.
                result = WriteText(value.ToString(), length);
                break;
            case MineDex.FieldTypes.Binary:
                if (value == null)
                {
                    value = new byte[0];
                }

                byte[] buffer = new byte[length];
                buffer.Initialize();
                // Longer byte arrays are cut to length; shorter ones leave the rest of the slot
                // zero.
                int count = Math.Min(length, ((byte[]) value).Length);
                Array.Copy((byte[]) value, 0, buffer, 0, count);
                result = buffer;
                break;
            case MineDex.FieldTypes.Unicode:
                if (value == null)
                {
                    value = "";
                }

                result = WriteUnicode(value.ToString(), length);
                break;
            case MineDex.FieldTypes.Key:
            case MineDex.FieldTypes.ForeignKey:
            case MineDex.FieldTypes.Guid:
                result = ((Guid) value).ToByteArray();
                break;
            default:
                result = new byte[0];
                break;
        }

        return result;
    }

    /// <summary>
    /// Reads a fixed slot and stops at the first zero byte. Example: "AB" in a 5-byte slot is 41 42
    /// 00 00 00 and reads back as "AB". A slot with no zero byte is read whole.
    /// </summary>
    public static string ReadText(byte[] data, int offset, int length)
    {
        byte[] bytes = new byte[length];
        Array.Copy(data, offset, bytes, 0, length);
        int end = Array.IndexOf(bytes, (byte) 0);

        if (end >= 0)
        {
            byte[] trimmed = new byte[end];
            Array.Copy(bytes, 0, trimmed, 0, end);
            bytes = trimmed;
        }

        return System.Text.Encoding.ASCII.GetString(bytes);
    }

    /// <summary>
    /// Scans in 4-byte UTF-32 units and stops at the first all-zero unit. length must be a multiple
    /// of 4, which GetStorageLength ensures by multiplying the declared length by 4.
    /// </summary>
    public static string ReadUnicode(byte[] data, int offset, int length)
    {
        byte[] bytes = new byte[length];
        Array.Copy(data, offset, bytes, 0, length);
        int end = -1;

        for (int index = 0; index < bytes.Length; index += 4)
        {
            if (bytes[index] == 0 && bytes[index + 1] == 0 && bytes[index + 2] == 0 &&
                bytes[index + 3] == 0)
            {
                end = index;
                break;
            }
        }

        if (end >= 0)
        {
            byte[] trimmed = new byte[end];
            Array.Copy(bytes, 0, trimmed, 0, end);
            bytes = trimmed;
        }

        return System.Text.Encoding.UTF32.GetString(bytes);
    }

    /// <summary>
    /// Non-ASCII characters encode as '?'. Text longer than length is cut, and shorter text is
    /// followed by zeros that ReadText stops at.
    /// </summary>
    public static byte[] WriteText(string text, int length)
    {
        byte[] result = new byte[length];
        result.Initialize();
        byte[] encoded = System.Text.Encoding.ASCII.GetBytes(text);
        Array.Copy(encoded, result, Math.Min(encoded.Length, length));
        return result;
    }

    /// <summary>
    /// Uses 4 bytes per character, so a slot of length bytes holds length/4 characters.
    /// </summary>
    public static byte[] WriteUnicode(string text, int length)
    {
        byte[] result = new byte[length];
        result.Initialize();
        byte[] encoded = System.Text.Encoding.UTF32.GetBytes(text);
        Array.Copy(encoded, result, Math.Min(encoded.Length, length));
        return result;
    }

    /// <summary>
    /// Scans from position for a '{', then reads quoted "key" and "value" pairs until FieldCount
    /// values are read or the text runs out. It expects every value quoted, as ToJson writes them,
    /// and every key must name a schema field so GetFieldType gets a valid index. position ends
    /// just past the last value's closing quote, so a caller can loop over several objects.
    /// </summary>
    public DataRow ParseJsonRow(string json, ref int position)
    {
        DataRow row = new DataRow(this);

        int start = json.IndexOf("{", position);
        if (start < 0)
        {
            position = json.Length;
            return null;
        }

        int fieldsRead = 0;
        int current = start;

        while (fieldsRead < FieldCount && current < json.Length)
        {
            // IndexOf returns -1 when no quote remains, which the +1 turns into 0 for the check
            // below.
            current = json.IndexOf('"', current) + 1;
            if (current <= 0)
            {
                position = json.Length;
                break;
            }

            int end = json.IndexOf('"', current);
            if (end < current)
            {
                position = json.Length;
                break;
            }

            string key = json.Substring(current, end - current);

            end++;
            // Finds the value's opening quote, which also skips the colon between key and value.
            current = json.IndexOf('"', end);
            if (current == -1)
            {
                position = json.Length;
                break;
            }

            end = current = current + 1;
            for (; end < json.Length; end++)
            {
                // A backslash skips the next character, so an escaped quote in a\"b does not end
                // the value; the loop stops at the first unescaped quote.
                bool escaped = json[end] == '\\';
                if (escaped)
                {
                    end++;
                }

                if (!escaped && json[end] == '"')
                {
                    break;
                }
            }

            if (end >= current)
            {
                // Undoes the two escapes ToJson applies, for quotes and backslashes.
                string value = json.Substring(current, end - current)
                    .Replace("\\\"", "\"").Replace("\\\\", "\\");


                // ParseValue throws on text that does not parse for the field's type, and this
                // method does not catch it.
                row[key] = ParseValue(value,
                    GetFieldType(GetFieldIndex(key)));

                fieldsRead++;
            }

            current = end + 1;
            position = current;
        }

        return row;
    }


    /// <summary>
    /// Writes one flat object with fields in schema order and every value as a quoted string.
    /// Binary is Base64, DateTime uses an invariant round-trip format, and everything else uses
    /// Convert.ToString with the current culture. Quotes and backslashes are escaped, so a Text
    /// value a"b comes out as {"Name":"a\"b"}.
    /// </summary>
    public string ToJson(DataRow row)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("{");
        for (int index = 0; index < FieldCount; index++)
        {
            if (index > 0)
            {
                builder.Append(",");
            }

            builder.Append("\"" + GetFieldName(index) + "\":\"");
            // An unset field is written as its typed default, as WriteValue does.
            object value = row[index] ?? new DataRow(this)[index];

            if (GetFieldType(index) == MineDex.FieldTypes.Binary)
            {
                builder.Append(System.Convert.ToBase64String((byte[]) value));
            }
            else
            {
                string text = value is DateTime
                    ? ((DateTime) value).ToString("yyyy-MM-ddTHH:mm:ss.fffffff", System.Globalization.CultureInfo.InvariantCulture)
                    : System.Convert.ToString(value);
                builder.Append(text.Replace("\\", "\\\\").Replace("\"", "\\\""));
            }

            builder.Append("\"");
        }

        builder.Append("}");

        return builder.ToString();
    }

    /// <summary>
    /// Formats and escapes like ToJson, but goes through FormatValue, so an unset field gets no
    /// default.
    /// </summary>
    public string GetJsonValue(DataRow row, int fieldIndex)
    {
        return FormatValue(row[fieldIndex], GetFieldType(fieldIndex));
    }

    /// <summary>
    /// Turns the strings ToJson writes back into typed values; a Parse call throws when the text
    /// does not fit the type. Types with no case here, such as Text and Unicode, return the text
    /// unchanged.
    /// </summary>
    public static object ParseValue(string text, MineDex.FieldTypes fieldType)
    {
        switch (fieldType)
        {
            case MineDex.FieldTypes.Binary:
                return Convert.FromBase64String(text);
            case MineDex.FieldTypes.Boolean:
                return Boolean.Parse(text);
            case MineDex.FieldTypes.Byte:
                return Byte.Parse(text);
            case MineDex.FieldTypes.DateTime:
                return DateTime.Parse(text);
            case MineDex.FieldTypes.Double:
                return Double.Parse(text);
            case MineDex.FieldTypes.Decimal:
                return Decimal.Parse(text);
            case MineDex.FieldTypes.Key:
            case MineDex.FieldTypes.ForeignKey:
            case MineDex.FieldTypes.Guid:
                return Guid.Parse(text);
            case MineDex.FieldTypes.Int16:
                return Int16.Parse(text);
            case MineDex.FieldTypes.Int32:
                return Int32.Parse(text);
            case MineDex.FieldTypes.Int64:
                return Int64.Parse(text);
            default:
                return text;
        }
    }

    public static string FormatValue(object value, MineDex.FieldTypes fieldType)
    {
        if (fieldType == MineDex.FieldTypes.Binary)
        {
            return System.Convert.ToBase64String((byte[]) value);
        }
        else
        {
            // Backslashes are escaped before quotes so the backslashes added for quotes are not
            // doubled.
            return Evlatia.Nulls.ToText(value).Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }

    /// <summary>
    /// Packed rows have no id or flag header; fields are read in order from byte 0.
    /// </summary>
    public DataRow ReadPackedRow(byte[] data)
    {
        DataRow row = new DataRow(this);
        int position = 0;
        for (int index = 0; index < FieldCount; index++)
        {
            row[index] =
                ReadPackedValue(data, GetFieldType(index), ref position);
        }

        return row;
    }

    public byte[] WritePackedRow(DataRow row)
    {
        ByteBuffer buffer = new ByteBuffer();
        for (int index = 0; index < FieldCount; index++)
        {
            buffer.Append(WritePackedValue(row[index],
                GetFieldType(index)));
        }

        return buffer.ToArray();
    }

    /// <summary>
    /// Text, Unicode and Binary read a 4-byte length and then that many bytes. Example: Text "Hi"
    /// takes 4+2 = 6 bytes. Packed Unicode is UTF-8, unlike the UTF-32 of fixed-width rows. Other
    /// types go to ReadValue, where the length of 1 is not used.
    /// </summary>
    public static object ReadPackedValue(byte[] data, MineDex.FieldTypes fieldType, ref int position)
    {
        switch (fieldType)
        {
            case MineDex.FieldTypes.Text:
                int textLength = BitConverter.ToInt32(data, position);
                position += 4;
                string text = System.Text.Encoding.ASCII.GetString(data, position, textLength);
                position += textLength;
                return text;
            case MineDex.FieldTypes.Unicode:
                int unicodeLength = BitConverter.ToInt32(data, position);
                position += 4;
                string unicode = System.Text.Encoding.UTF8.GetString(data, position, unicodeLength);
                position += unicodeLength;
                return unicode;
            case MineDex.FieldTypes.Binary:
                int binaryLength = BitConverter.ToInt32(data, position);
                position += 4;
                byte[] binary = new byte[binaryLength];
                Array.Copy(data, position, binary, 0, binaryLength);
                position += binaryLength;
                return binary;
            default:
                return ReadValue(data, ref position, fieldType, 1);
        }
    }

    /// <summary>
    /// Unlike WriteValue, Text and Unicode need an actual string here, because value is cast
    /// instead of calling ToString. Fixed types fall back to WriteValue, where the length of 1 does
    /// not affect them.
    /// </summary>
    public static byte[] WritePackedValue(object value, MineDex.FieldTypes fieldType)
    {
        switch (fieldType)
        {
            case MineDex.FieldTypes.Binary:
                if (value == null)
                {
                    value = new byte[0];
                }

                ByteBuffer binaryBuffer = new ByteBuffer();
                byte[] binary = (byte[]) value;
                binaryBuffer.Append(BitConverter.GetBytes(binary.Length));
                binaryBuffer.Append(binary);
                return binaryBuffer.ToArray();
            case MineDex.FieldTypes.Text:
                if (value == null)
                {
                    value = "";
                }

                ByteBuffer textBuffer = new ByteBuffer();
                byte[] text = System.Text.Encoding.ASCII.GetBytes((string) value);
                textBuffer.Append(BitConverter.GetBytes(text.Length));
                textBuffer.Append(text);
                return textBuffer.ToArray();
            case MineDex.FieldTypes.Unicode:
                if (value == null)
                {
                    value = "";
                }

                ByteBuffer unicodeBuffer = new ByteBuffer();
                byte[] unicode = System.Text.Encoding.UTF8.GetBytes((string) value);
                unicodeBuffer.Append(BitConverter.GetBytes(unicode.Length));
                unicodeBuffer.Append(unicode);
                return unicodeBuffer.ToArray();
            default:
                return WriteValue(value, fieldType, 1);
        }
    }


    #region Helper functions


    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }


    /// <summary>
    /// length is the declared length; it is stored as the storage length, so Text(20) takes 20
    /// bytes and Unicode(20) takes 80. Example: Key, Int32 and Text(20) fields give Length
    /// 3+16+4+20 = 43.
    /// </summary>
    public void AddField(string fieldName, MineDex.FieldTypes fieldType, MineDex.IndexTypes indexType,
        int length = 0)
    {
        _fieldNames.Add(fieldName);
        _fieldTypes.Add(fieldType);

        if (fieldType == MineDex.FieldTypes.Key)
        {
            // A later Key field replaces an earlier one as the key field.
            _keyField = _fieldNames.Count - 1;
        }

        _fieldLengths.Add(GetStorageLength(fieldType, length));
        _indexTypes.Add(indexType);

        CalculateLength();
    }

    public string GetFieldName(int index)
    {
        return _fieldNames[index];
    }

    public MineDex.FieldTypes GetFieldType(int index)
    {
        return _fieldTypes[index];
    }

    public int GetFieldLength(int index)
    {
        return _fieldLengths[index];
    }

    public MineDex.IndexTypes GetIndexType(int index)
    {
        return _indexTypes[index];
    }

    public int Length
    {
        get { return _length; }
    }
    #endregion
#region Private functions


    /// <summary>
    /// Reads a 1-byte length (0-255) followed by that many ASCII bytes, and moves position past
    /// both.
    /// </summary>
    private string ReadShortString(byte[] data, ref int position)
    {
        byte length = data[position];
        byte[] bytes = new byte[(int) length];
        Array.Copy(data, position + 1, bytes, 0, (int) length);
        string text = System.Text.Encoding.ASCII.GetString(bytes);
        position += length + 1;
        return text;
    }

    private byte[] Concat(byte[] first, byte[] second)
    {
        byte[] result = new byte[first.Length + second.Length];
        Array.Copy(first, result, first.Length);
        Array.Copy(second, 0, result, first.Length, second.Length);
        return result;
    }

    /// <summary>
    /// Fixed types have set widths. Text and Binary use the declared length, and Unicode takes 4
    /// bytes per character. Unknown types get 0, matching WriteValue's empty output for them.
    /// </summary>
    public static int GetStorageLength(MineDex.FieldTypes fieldType, int length)
    {
        switch (fieldType)
        {
            case MineDex.FieldTypes.Byte:
            case MineDex.FieldTypes.Boolean:
                return 1;
            case MineDex.FieldTypes.Int16:
                return 2;
            case MineDex.FieldTypes.Int32:
                return 4;
            case MineDex.FieldTypes.Int64:
            case MineDex.FieldTypes.Double:
            case MineDex.FieldTypes.DateTime:
                return 8;
            case MineDex.FieldTypes.Key:
            case MineDex.FieldTypes.ForeignKey:
            case MineDex.FieldTypes.Guid:
            case MineDex.FieldTypes.Decimal:
                return 16;
            case MineDex.FieldTypes.Text:
            case MineDex.FieldTypes.Binary:
                return length;
            case MineDex.FieldTypes.Unicode:
                return length * 4;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Matches on the simple type Name, so the namespace is ignored. Enums, unlisted types and
    /// Nullable types (whose Name is "Nullable`1") all map to Byte.
    /// </summary>
    public static MineDex.FieldTypes GetFieldTypeFor(Type type)
    {
        if (type.IsEnum)
        {
            return MineDex.FieldTypes.Byte;
        }
        else
        {
            switch (type.Name)
            {
                case "Int16":
                    return MineDex.FieldTypes.Int16;
                case "Int32":
                    return MineDex.FieldTypes.Int32;
                case "Int64":
                    return MineDex.FieldTypes.Int64;
                case "Byte[]":
                    return MineDex.FieldTypes.Binary;
                case "Boolean":
                    return MineDex.FieldTypes.Boolean;
                case "String":
                    return MineDex.FieldTypes.Text;
                case "Byte":
                    return MineDex.FieldTypes.Byte;
                case "Double":
                    return MineDex.FieldTypes.Double;
                case "DateTime":
                    return MineDex.FieldTypes.DateTime;
                case "Guid":
                    return MineDex.FieldTypes.Guid;
                case "Decimal":
                    return MineDex.FieldTypes.Decimal;
                default:
                    return MineDex.FieldTypes.Byte;
            }
        }
    }

    private void CalculateLength()
    {
        // The 3 bytes are the 2-byte table id and the deleted-flag byte that WriteRow puts before
        // the fields.
        _length = 3; // Table ID + Row Flags

        foreach (int fieldLength in _fieldLengths)
        {
            _length += fieldLength;
        }
    }

    #endregion
}
