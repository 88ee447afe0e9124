using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Fragment of a set of bytes, which can be inserted and appended to.
/// </summary>
public class ByteBuffer
{
    // These shards of byte-arrays form a single logical chunk of data.
    private List<byte[]> _chunks;
    private long _length;

    /// <summary>
    /// Create a new ByteBuffer of arbitrary length.
    /// </summary>
    public ByteBuffer()
    {
        _chunks = new List<byte[]>();
        _length = 0;
    }

    /// <summary>
    /// Insert an array of bytes at the beginning of this ByteBuffer.
    /// </summary>
    /// <param name="data">Array of bytes to be inserted.</param>
    public void Prepend(byte[] data)
    {
        // A null array is ignored, so the length and contents stay unchanged.
        if (data == null) { return; }
        // Chunks are stored by reference, not copied, so changing a passed array after Prepend or
        // Append changes the buffer contents.
        _chunks.Insert(0, data);
        _length += data.Length;
        return;
    }

    /// <summary>
    /// Append an array of bytes to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="data">Array of bytes to be appended.</param>
    public void Append(byte[] data)
    {
        if (data == null) { return; }
        _chunks.Add(data);
        _length += data.Length;
        return;
    }

    /// <summary>
    /// Append a single byte to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="value">Byte to be appended.</param>
    public void Append(byte value)
    {
        _chunks.Add(new byte[1] { value });
        _length += 1;
        return;
    }

    /// <summary>
    /// Append a single ASCII character to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="value">Character to be appended.</param>
    public void Append(char value)
    {
        var h = Encoding.ASCII.GetBytes(new char[1] { value });
        // Characters outside ASCII are encoded by the ASCII encoder's replacement byte, and only
        // one byte is ever appended per char.
        Append(h[0]);
    }

    /// <summary>
    /// Append a string to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="value">String to be appended.</param>
    public void Append(string value)
    {
        var h = Encoding.ASCII.GetBytes(value);
        Append(h);
    }

    /// <summary>
    /// Append an ASCII string prepended with a byte-length to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="value">String to be appended.</param>
    public void AppendAsciiWithLength(string value)
    {
        var h = Encoding.ASCII.GetBytes(value);
        // The ASCII and UTF8 text forms use Nyx.Common.Encode7BitLength for the length, not
        // the Int32 prefix used by AppendDataWithLength, so each must be read back with its
        // matching Read method.
        Append(Evlatia.Common.Encode7BitLength((uint)h.Length));
        Append(h);
    }

    /// <summary>
    /// Append a UTF8 string prepended with a byte-length to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="value">String to be appended.</param>
    public void AppendUtf8WithLength(string value)
    {
        var h = Encoding.UTF8.GetBytes(value);
        Append(Evlatia.Common.Encode7BitLength((uint)h.Length));
        Append(h);
    }

    /// <summary>
    /// Append a Int16 value to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="value">Int16 to be appended.</param>
    public void Append(Int16 value)
    {
        Append(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Append a Int32 value to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="value">Int32 to be appended.</param>
    public void Append(Int32 value)
    {
        Append(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Append a Int64 value to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="value">Int64 to be appended.</param>
    public void Append(Int64 value)
    {
        Append(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Append a Double value to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="value">Double to be appended.</param>
    public void Append(double value)
    {
        Append(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Append a Decimal value to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="value">Decimal to be appended.</param>
    public void Append(decimal value)
    {
        // The four parts from decimal.GetBits are appended in order as four Int32 values, sixteen
        // bytes in all.
        int[] h = decimal.GetBits(value);
        foreach (int i in h)
        {
            Append(i);
        }
    }

    /// <summary>
    /// Append a Boolean value to the end of this ByteBuffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="value">Boolean to be appended.</param>
    public void Append(Boolean value)
    {
        // BitConverter writes a Boolean as a single byte.
        Append(BitConverter.GetBytes(value));
    }

    /// <summary>
    /// Append a Byte-array with a length-prefix (DataWithLength format) to the end of this buffer.
    /// Could be used to build a message to be sent.
    /// </summary>
    /// <param name="data">Byte-array to be appended.</param>
    public void AppendDataWithLength(byte[] data)
    {
        // The prefix is a four-byte Int32 written with BitConverter, in machine byte order, which
        // is the layout both ReadDataWithLength overloads expect; a null data array throws here.
        Append(data.Length);
        Append(data);
    }

    /// <summary>
    /// Break a Byte-array with a length-prefix (DataWithLength format) out of a Stream.
    /// Exactly as many bytes as the length-prefix states are read after it.
    /// </summary>
    /// <param name="stream">Stream to break array from.</param>
    public static byte[] ReadDataWithLength(Stream stream)
    {
        byte[] h = new byte[4];
        int read = 0;
        while (read < 4)
        {
            int n = stream.Read(h, read, 4 - read);
            // A short or empty stream leaves the missing prefix bytes as zero, so a stream that
            // ends inside the prefix reads as a shorter length rather than failing.
            if (n <= 0) { break; }
            read += n;
        }
        int i = BitConverter.ToInt32(h, 0);
        if (i < 0) { throw new InvalidDataException("Length prefix is negative."); }

        // The array grows as data arrives, so its size follows the bytes actually received.
        byte[] j = new byte[Math.Min(i, 81920)];
        read = 0;
        while (read < i)
        {
            if (read == j.Length)
            {
                // Doubling is capped at the stated length, so the final array is exactly i bytes
                // long: for i = 200000 the sizes run 81920, 163840, 200000.
                Array.Resize(ref j, (int)Math.Min((long)i, (long)j.Length * 2));
            }
            int n = stream.Read(j, read, j.Length - read);
            // A read of zero means the stream ended early; without this throw the loop would never
            // finish.
            if (n <= 0) { throw new EndOfStreamException("Stream ended before the stated length was read."); }
            read += n;
        }

        return j;
    }

    /// <summary>
    /// Break a Byte-array with a length-prefix (DataWithLength format) out of an array.
    /// Exactly as many bytes as the length-prefix states are read after it. The offset is updated.
    /// </summary>
    /// <param name="data">Array to break from.</param>
    /// <param name="offset">Offset to begin reading the array.</param>
    public static byte[] ReadDataWithLength(byte[] data, ref int offset)
    {
        int h = BitConverter.ToInt32(data, offset);
        // The check allows h up to the bytes left after the four-byte prefix, so Array.Copy below
        // never runs past the end of data; writing it as a subtraction keeps a large prefix from
        // overflowing int.
        if (h < 0 || h > data.Length - (offset + 4))
        {
            throw new ArgumentOutOfRangeException(nameof(data), "Length prefix exceeds the available data.");
        }
        offset += 4;
        byte[] i = new byte[h];

        Array.Copy(data, offset, i, 0, h);
        offset += h;

        return i;
    }

    /// <summary>
    /// Break an ASCII string with a length-prefix out of an array. The offset is updated.
    /// </summary>
    /// <param name="data">Array to break from.</param>
    /// <param name="offset">Offset to begin reading the array.</param>
    public static string ReadAsciiWithLength(byte[] data, ref int offset)
    {
        // The length is read with Nyx.Common.Decode7BitLength, which also advances offset past
        // the length before the text is decoded.
        uint h = Evlatia.Common.Decode7BitLength(data, ref offset);
        string i = Encoding.ASCII.GetString(data, offset, (int)h);
        offset += (int)h;
        return i;
    }

    /// <summary>
    /// Break a UTF8 string with a length-prefix out of an array. The offset is updated.
    /// </summary>
    /// <param name="data">Array to break from.</param>
    /// <param name="offset">Offset to begin reading the array.</param>
    public static string ReadUtf8WithLength(byte[] data, ref int offset)
    {
        uint h = Evlatia.Common.Decode7BitLength(data, ref offset);
        string i = Encoding.UTF8.GetString(data, offset, (int)h);
        offset += (int)h;
        return i;
    }

    /// <summary>
    /// Get a copy of the current byte-array stored in this buffer.
    /// </summary>
    public byte[] ToArray()
    {
        // The result is sized from _length, which Prepend and Append keep equal to the sum of all
        // chunk lengths.
        byte[] h = new byte[_length];
        
        long i = 0;
        for (int j = 0; j < _chunks.Count; j++)
        {
            long k = _chunks[j].Length;
            Array.Copy(_chunks[j], 0, h, i, k);
            i += k;
        }

        return h;
    }

    /// <summary>
    /// Get a copy of the current byte-array stored in this buffer.
    /// </summary>
    /// <param name="count">Number of bytes to read from the beginning of the buffer.</param>
    public byte[] ToArray(long count)
    {
        // A count at or above the stored length returns the whole buffer, so the result is never
        // padded with zeros.
        if (_length <= count)
        {
            return ToArray();
        }
        else
        {
            byte[] h = new byte[count];

            long i = 0;
            for (int j = 0; j < _chunks.Count; j++)
            {
                // The last chunk copied may be cut short so that exactly count bytes are taken
                // from the front.
                long k = Math.Min(_chunks[j].Length, count - i);
                Array.Copy(_chunks[j], 0, h, i, k);
                i += k;
                if (i >= count) { break; }
            }

            return h;
        }
    }

    /// <summary>
    /// Write the contents of this buffer to the given Stream (usually a network stream to be sent as a message).
    /// </summary>
    /// <param name="stream">Stream to write to.</param>
    public void WriteTo(Stream stream)
    {
        for (int i = 0; i < _chunks.Count; i++)
        {
            // Chunks are written one at a time without joining them first, so no copy of the whole
            // buffer is made.
            stream.Write(_chunks[i], 0, _chunks[i].Length);
        }
    }

    /// <summary>
    /// Length of this ByteBuffer, in number of bytes.
    /// </summary>
    public long Length
    {
        get { return _length; }
    }

    /// <summary>
    /// Appends a byte (same as Append).
    /// </summary>
    public void MNKQJZPTNTLCSMWTMSCP(byte value)
    {
        Append(value);
    }

    /// <summary>
    /// Appends a byte array (same as Append).
    /// </summary>
    public void MNKQJZPTNTLCSMWTMSCP(byte[] data)
    {
        Append(data);
    }

    /// <summary>
    /// Appends a 32-bit integer (same as Append).
    /// </summary>
    public void MNKQJZPTNTLCSMWTMSCP(Int32 value)
    {
        Append(value);
    }

    /// <summary>
    /// A copy of the bytes in this buffer (same as ToArray).
    /// </summary>
    public byte[] HHRKFZFMCQXJDVZLZMTC()
    {
        return ToArray();
    }

    /// <summary>
    /// Appends ASCII text (same as Append; the name the NACHA file writer calls).
    /// </summary>
    public void WriteString(string value)
    {
        Append(value);
    }

    /// <summary>
    /// Appends ASCII text, one ASCII character or bytes (same as Append; the names the NACHA batch
    /// and entry writers call).
    /// </summary>
    public void Write(string value)
    {
        Append(value);
    }

    public void Write(char value)
    {
        Append(value);
    }

    public void Write(byte[] data)
    {
        Append(data);
    }

    /// <summary>
    /// Appends a block with its length (same as AppendDataWithLength).
    /// </summary>
    public void AddBlock(byte[] data)
    {
        AppendDataWithLength(data);
    }

    /// <summary>
    /// A copy of the bytes in this buffer (same as ToArray).
    /// </summary>
    public byte[] GetBytes()
    {
        return ToArray();
    }

    /// <summary>
    /// Reads a block written by AddBlock and moves offset past it (same as ReadDataWithLength).
    /// </summary>
    public static byte[] ReadBlock(byte[] data, ref int offset)
    {
        return ReadDataWithLength(data, ref offset);
    }

    /// <summary>
    /// Appends a value (same as Append; the names the loan list rows use).
    /// </summary>
    public void AddData(double value) { Append(value); }
    public void AddData(int value) { Append(value); }
    public void AddData(bool value) { Append(value); }
    public void AddData(byte value) { Append(value); }
    public void AddData(byte[] data) { Append(data); }

    /// <summary>
    /// Appends UTF-8 text with its length (same as AppendUtf8WithLength).
    /// </summary>
    public void AddEncodedString(string value)
    {
        AppendUtf8WithLength(value ?? "");
    }

    /// <summary>
    /// A copy of the bytes in this buffer (same as ToArray).
    /// </summary>
    public byte[] ToByteArray()
    {
        return ToArray();
    }

    /// <summary>
    /// Reads text written by AddEncodedString and moves offset past it (same as ReadUtf8WithLength).
    /// </summary>
    public static string ReadEncodedString(byte[] data, ref int offset)
    {
        return ReadUtf8WithLength(data, ref offset);
    }

    /// <summary>
    /// Appends a byte, bytes, a 32- or 64-bit integer or ASCII text (same as Append; the names
    /// the portfolio tasks pack their requests with).
    /// </summary>
    public void AddBytes(byte value) { Append(value); }
    public void AddBytes(byte[] data) { Append(data); }
    public void AddBytes(int value) { Append(value); }
    public void AddBytes(long value) { Append(value); }
    public void AddBytes(string value) { Append(value); }
    public void Insert(byte value) { Append(value); }
    public void Insert(byte[] data) { Append(data); }
    public void Insert(int value) { Append(value); }
    public void Insert(long value) { Append(value); }
    public void Insert(string value) { Append(value); }
    public void AppendBytes(byte value) { Append(value); }
    public void AppendBytes(byte[] data) { Append(data); }

    /// <summary>
    /// Appends UTF-8 text with its length (same as AppendUtf8WithLength); ReadString and
    /// FromBuffer read it back.
    /// </summary>
    public void AddString(string value) { AppendUtf8WithLength(value ?? ""); }
    public void InsertString(string value) { AppendUtf8WithLength(value ?? ""); }
    public static string ReadString(byte[] data, ref int offset) => ReadUtf8WithLength(data, ref offset);
    public static string FromBuffer(byte[] data, ref int offset) => ReadUtf8WithLength(data, ref offset);

    /// <summary>
    /// Appends a block with its length (same as AppendDataWithLength); ToBuffer reads it back.
    /// </summary>
    public void InsertBuffer(byte[] data) { AppendDataWithLength(data); }
    public static byte[] ToBuffer(byte[] data, ref int offset) => ReadDataWithLength(data, ref offset);

    /// <summary>
    /// A copy of the bytes in this buffer (same as ToArray).
    /// </summary>
    public byte[] GetBuffer() => ToArray();
    public byte[] GetContents() => ToArray();
}
