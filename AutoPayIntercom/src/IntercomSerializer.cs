/*
 * Converts registered types to byte arrays and back using one TableSchema per type, built in the
 * constructor and found by the type argument T. An item passes through a DynamicRow into the
 * schema's packed row writer, and comes back via its packed row reader and ToObject. Lists are
 * read as a 4-byte count, then per item a 4-byte length and its bytes. Unregistered types yield
 * null or default rather than an exception.
 */
using System;
using System.Collections.Generic;

public class IntercomSerializer
{
    public const int FormatVersion = 1;

    /// <summary>
    /// Filled only in the constructor, so each instance has a fixed set of types.
    /// </summary>
    private Dictionary<Type, TableSchema> _Descriptors;

    public IntercomSerializer()
    {
        _Descriptors = new Dictionary<Type, TableSchema>();
        Register(typeof(AutoPayIntercom.AddPaymentRequest));
        Register(typeof(AutoPayIntercom.AddRecurrenceRequest));
        Register(typeof(AutoPayIntegrationStatus));
        Register(typeof(AutoPayIntercom.AutoPayPaymentMethod));
        Register(typeof(BankAccountDetails));
        Register(typeof(AutoPayIntercom.AutoPayLoan));
        Register(typeof(AutoPayIntercom.AutoPayLender));
        Register(typeof(AutoPayIntercom.AutoPayBorrower));
        Register(typeof(AutoPayIntercom.PaymentStatusUpdate));
        Register(typeof(AutoPayIntercom.AutoPayPayment));
        Register(typeof(RecurrenceSettings));
        Register(typeof(AutoPayIntercom.PortfolioEnrollRequest));
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated type, so each type may be registered once.
    /// </summary>
    private void Register(Type type)
    {
        _Descriptors.Add(type, new TableSchema(type));
    }

    /// <summary>
    /// Lookup uses typeof(T), not the runtime type, so Serialize&lt;object&gt;(loan) returns null
    /// even though AutoPayLoan is registered.
    /// </summary>
    public byte[] Serialize<T>(T item)
    {
        if (!_Descriptors.ContainsKey(typeof(T)))
        {
            return null;
        }
        TableSchema descriptor = _Descriptors[typeof(T)];
        DynamicRow record = new DynamicRow(descriptor, item);
        return descriptor.WritePackedRow(record);
    }

    public T Deserialize<T>(byte[] data)
    {
        if (!_Descriptors.ContainsKey(typeof(T)))
        {
            return default(T);
        }
        return (T)_Descriptors[typeof(T)].ReadPackedRow(data).ToObject(typeof(T));
    }

    /// <summary>
    /// Requires a registered T: Serialize returns null otherwise, and reading its Length then
    /// throws.
    /// </summary>
    public byte[] SerializeList<T>(List<T> items)
    {
        TKSBMVBBWQGHLLZBKMCH writer = new TKSBMVBBWQGHLLZBKMCH();
        writer.MNKQJZPTNTLCSMWTMSCP(items.Count);
        foreach (T item in items)
        {
            byte[] bytes = Serialize<T>(item);
            writer.MNKQJZPTNTLCSMWTMSCP(bytes.Length);
            writer.MNKQJZPTNTLCSMWTMSCP(bytes);
        }
        return writer.HHRKFZFMCQXJDVZLZMTC();
    }

    public List<T> DeserializeList<T>(byte[] data)
    {
        List<T> items = new List<T>();
        // Data of 8 bytes or fewer returns an empty list without reading the count.
        if (data.Length > 8)
        {
            int count = BitConverter.ToInt32(data, 0);
            // Trace for count 2: item 0's length sits at bytes 4 to 7, its payload starts at 8,
            // and item 1's length follows at 8 plus that length.
            int offset = 4;
            for (int i = 0; i < count; i++)
            {
                if (data.Length - offset < 4)
                {
                    throw new ArgumentException("List data ends before the length of item " + i + ".", "data");
                }
                int length = BitConverter.ToInt32(data, offset);
                offset += 4;
                if (length < 0 || length > data.Length - offset)
                {
                    throw new ArgumentException("List item " + i + " has an invalid length.", "data");
                }
                byte[] bytes = new byte[length];
                Array.Copy(data, offset, bytes, 0, length);
                offset += length;
                items.Add(Deserialize<T>(bytes));
            }
        }
        return items;
    }

    public byte[] SerializeItem<T>(T item) => Serialize<T>(item);

    public T DeserializeItem<T>(byte[] data) => Deserialize<T>(data);

    public List<T> DeserializeItems<T>(byte[] data) => DeserializeList<T>(data);
}
