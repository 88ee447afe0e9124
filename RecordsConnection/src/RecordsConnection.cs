/*
 * Carries record operations over a NixConnection in one of two roles. Built without arguments it
 * is a client that packs requests and sends them through ActivateConnection; built with an
 * IRecordAccess it is a server whose ServerHandleData reads the first byte as the operation and
 * dispatches to a handler. Each request is the operation byte, then a two-byte table ID, then a
 * payload such as 16-byte GUIDs, record bytes, key bytes or a filter expression. A server failure
 * becomes _errResult, which clients detect in ReportCommunicationError and raise as
 * CommunicationError. LoadTemplates must run before WriteRecord or DeleteRecord, which look
 * templates up by type name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using MineDex;
using Evlatia.Network;
using Evlatia.ValueConverters;
using Evlatia;

public class RecordsConnection : NixConnection
{
    /// <summary>
    /// Returned by TaskType to identify this kind of connection.
    /// </summary>
    public const short TaskID = 0x4845;
    /// <summary>
    /// Set only by the server constructor, so the Handle methods need a server-role instance.
    /// </summary>
    IRecordAccess recordAccess;

    /// <summary>
    /// Static timing totals in milliseconds, shared by all instances; HandleDelete and DeleteRecord
    /// add to them on each call.
    /// </summary>
    private static double deleteHandleTime;
    private static int deleteHandleCount;
    private static double deletePrepareTime;
    private static double deleteSendTime;

    /// <summary>
    /// Client-side templates keyed by TypeName, filled by LoadTemplates. WriteRecord and
    /// DeleteRecord index it with the CLR type name of the object passed in, so the two names must
    /// match.
    /// </summary>
    public Dictionary<string, Template> templates;

    /// <summary>
    /// Each value's byte is the operation code sent as the first request byte, so the member order
    /// is part of the protocol: TemplateList is 0, Read 1, through Count 8. The descriptions feed
    /// the error message in ReportCommunicationError.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    enum DataTransferType : byte
    {
        [System.ComponentModel.Description("getting the list of record types")]
        TemplateList,
        [System.ComponentModel.Description("reading a record")]
        Read,
        [System.ComponentModel.Description("reading a group of records from a table")]
        ReadSome,
        [System.ComponentModel.Description("")]
        ThrowAway,
        [System.ComponentModel.Description("reading records that match a filter expression")]
        ReadFiltered,
        [System.ComponentModel.Description("reading all the records in a table")]
        ReadAll,
        [System.ComponentModel.Description("writing a record")]
        Write,
        [System.ComponentModel.Description("deleting a record")]
        Delete,
        [System.ComponentModel.Description("getting the number of records")]
        Count,
    };

    public override short TaskType { get { return RecordsConnection.TaskID; } }

    public RecordsConnection() : base(MultitaskRoles.Client)
    {
    }

    public RecordsConnection(IRecordAccess RecordAccess)
        : base(MultitaskRoles.Server)
    {
        this.recordAccess = RecordAccess;
    }

    public override byte[] ServerHandleData(byte[] data)
    {
        // Logs the operation name and both connection indices before dispatch.
        DebugLogging.Log("CONX_HANDLE\t" + ((DataTransferType)data[0]).ToString() + "\t" + LocalIndex + "\t" + RemoteIndex);

        try
        {
            switch ((DataTransferType)data[0])
            {
                case DataTransferType.Write:
                    return HandleWrite(data);
                    
                case DataTransferType.Read:
                    return HandleRead(data);

                case DataTransferType.ReadAll:
                    return HandleReadAll(data);

                case DataTransferType.TemplateList:
                    return HandleTemplateList();

                case DataTransferType.Delete:
                    return HandleDelete(data);

                case DataTransferType.ReadFiltered:
                    return HandleReadFiltered(data);

                case DataTransferType.ReadSome:
                    return HandleReadSome(data);

                case DataTransferType.Count:
                    return HandleCount(data);

                // Any unrecognized code, ThrowAway included, gets an empty reply.
                default:
                    return new byte[0];
            }
        }
        catch (Exception)
        {
            // Any handler exception, such as an unknown table ID or a payload too short to copy
            // from, is reported as the eight-byte error marker.
            return _errResult;
        }
    }

    private byte[] HandleTemplateList()
    {
        List<byte> bytes = new List<byte>();

        // Templates are concatenated with no count or separator; LoadTemplates recovers them one
        // after another by each template's EndIndex.
        foreach (Template fieldsFromTable in recordAccess.Templates.Values.ToList())
        {
            bytes.AddRange(fieldsFromTable.ToBytes());
        }

        return bytes.ToArray();
    }

    private byte[] HandleCount(byte[] data)
    {
        // Bytes 1 and 2 hold the table ID; both sides use BitConverter, so they share the machine
        // byte order.
        short num4 = BitConverter.ToInt16(data, 1);

        Template template = recordAccess.TemplateFromID(num4);

        return BitConverter.GetBytes(recordAccess.Count(template.TypeName()));
    }

    private byte[] HandleRead(byte[] data)
    {
        short num2 = BitConverter.ToInt16(data, 1);

        Template template = recordAccess.TemplateFromID(num2);

        // The GUID occupies request bytes 3 to 18, so a Read request is at least 19 bytes.
        byte[] bytes2 = new byte[16];

        Array.Copy(data, 3, bytes2, 0, 16);

        Guid uniqueID = new Guid(bytes2);

        Record record = recordAccess.Read(uniqueID, template.TypeName());

        if (record == null)
        {
            // A missing record answers with _NONEERR, which the client turns into null.
            return _NONEERR;
        }

        return template.RecordToBytes(record);
    }

    private byte[] HandleReadFiltered(byte[] data)
    {
        short num7 = BitConverter.ToInt16(data, 1);

        Template template = recordAccess.TemplateFromID(num7);

        // The filter is parsed from offset 3 and executed against the record store; the matching
        // GUIDs are then read as one batch.
        IEnumerable<Guid> guids = FilterExpression.Read(template, data, 3).Execute(recordAccess);

        List<Record> records = recordAccess.Read(guids.ToArray(), template.TypeName());

        return PackRecords(records, template);
    }

    private byte[] HandleReadSome(byte[] data)
    {
        short num2 = BitConverter.ToInt16(data, 1);

        Template template = recordAccess.TemplateFromID(num2);

        int num = 3;

        // Integer division drops a partial trailing GUID: a 46-byte request has 43 payload bytes,
        // giving two GUIDs and ignoring the last 11 bytes.
        Guid[] guids = new Guid[((data.Length - 3) / 16)];

        for (int i = 0; i < guids.Length; i++)
        {
            byte[] bytes2 = new byte[16];
            Array.Copy(data, (i * 16) + 3, bytes2, 0, 16);
            num += 16;
            guids[i] = new Guid(bytes2);
        }

        return PackRecords(recordAccess.Read(guids, template.TypeName()), template);
    }

    private byte[] HandleReadAll(byte[] data)
    {
        short num6 = BitConverter.ToInt16(data, 1);

        Template template = recordAccess.TemplateFromID(num6);

        return PackRecords(recordAccess.ReadAll(template.TypeName()), template);
    }

    /// <summary>
    /// Reply layout: a four-byte record count, then for each record a two-byte length followed by
    /// its bytes. Two records of 10 and 20 bytes give 4 + (2+10) + (2+20) = 38 bytes.
    /// </summary>
    private byte[] PackRecords(List<Record> records, Template template)
    {
        // Reads can return null entries for IDs that were not found; these are dropped before
        // counting.
        records.RemoveAll(f => f == null);

        if (records.Count == 0)
        {
            return _NONEERR;
        }

        List<byte> bytes = new List<byte>();

        bytes.AddRange(BitConverter.GetBytes((uint)records.Count));

        for (int i = 0; i < records.Count; i++)
        {
            byte[] data = template.RecordToBytes(records[i]);
            bytes.AddRange(BitConverter.GetBytes((ushort)data.Length));
            bytes.AddRange(data);
        }

        return bytes.ToArray();
    }

    private byte[] HandleWrite(byte[] data)
    {
        short tableID = BitConverter.ToInt16(data, 1);

        // Finds the template by scanning for a matching table ID; if none matches, First throws
        // and the error marker is returned.
        Template template = recordAccess.Templates.Values.ToList().First(t => t.GetTableID() == tableID);

        byte[] bytes2 = new byte[data.Length - 3];

        Array.Copy(data, 3, bytes2, 0, bytes2.Length);

        Record record = template.RecordFromBytes(bytes2);

        recordAccess.Write(record);

        // Replies with the record's unique ID as 16 bytes, which WriteRecord turns back into a
        // Guid.
        return ((Guid)record[template.UniqueIDField()]).ToByteArray();
    }

    private byte[] HandleDelete(byte[] data)
    {
        DateTime n = DateTime.Now;
        short num5 = BitConverter.ToInt16(data, 1);

        Template template = recordAccess.TemplateFromID(num5);

        byte[] bytes2 = new byte[data.Length - 3];
        Array.Copy(data, 3, bytes2, 0, bytes2.Length);

        // The payload carries only key bytes, so the record built here holds just enough to
        // identify what to delete.
        Record record = template.RecordFromKeyBytes(bytes2);

        recordAccess.Delete(record);

        deleteHandleTime += DateTime.Now.Subtract(n).TotalMilliseconds;
        deleteHandleCount++;

        // The client does not inspect this reply beyond checking it for the error marker.
        return System.Text.Encoding.ASCII.GetBytes("OK");
    }

    public event RecordsConnection.CommunicationErrorHandler CommunicationError;

    /// <summary>
    /// Returns true only when the reply equals _errResult byte for byte. The message is the
    /// operation's description in lower case, e.g. "There was a communication issue when reading a
    /// record." The event is raised only if something is subscribed.
    /// </summary>
    private bool ReportCommunicationError(byte[] err, DataTransferType DataTransferType)
    {
        if (!_errResult.SequenceEqual(err))
        {
            return false;
        }

        string text = "There was a communication issue when ";
        text = text + new EnumDescriptionTypeConverter(typeof(DataTransferType)).ConvertToString(DataTransferType).ToLower();
        text = text + ".";
        CommunicationError?.Invoke(text);

        return true;
    }

    public void LoadTemplates()
    {
        // The dictionary is replaced before the request, so a failed load leaves it empty rather
        // than stale.
        templates = new Dictionary<string, Template>();

        // Byte 0 is the TemplateList code.
        byte[] data = ActivateConnection(new byte[] { 0 });

        if (ReportCommunicationError(data, DataTransferType.TemplateList))
        {
            return;
        }

        int num = 0;
        while (num < data.Length)
        {
            Template template = new Template(data, num);
            num = template.EndIndex;

            // Add throws if two templates share a type name.
            templates.Add(template.TypeName(), template);
        }
    }

    public byte[] ReadCount(short TableID)
    {
        List<byte> list = new List<byte>();

        list.Add((byte)(byte)DataTransferType.Count);

        list.AddRange(BitConverter.GetBytes(TableID));

        byte[] array = ActivateConnection(list.ToArray());

        if (ReportCommunicationError(array, DataTransferType.Count))
        {
            // A failed request and a not-found reply both come back as eight zero bytes.
            return new byte[]{0, 0, 0, 0, 0, 0, 0, 0};
        }

        // Null and _NONEERR are treated alike here and in the other read methods.
        if (null == array || _NONEERR.SequenceEqual(array))
        {
            return new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        }

        return array;
    }

    public byte[] ReadRecord(short TableID, Guid UniqueID)
    {
        List<byte> list = new List<byte>();

        list.Add((byte)(byte)DataTransferType.Read);
        
        list.AddRange(BitConverter.GetBytes(TableID));

        list.AddRange(UniqueID.ToByteArray());

        byte[] array = ActivateConnection(list.ToArray());

        if (ReportCommunicationError(array, DataTransferType.Read))
        {
            return null;
        }

        if (null == array || _NONEERR.SequenceEqual(array))
        {
            return null;
        }

        return array;
    }

    public byte[] ReadFiltered(short TableID, byte[] collectionKey)
    {
        List<byte> list = new List<byte>();

        list.Add((byte)DataTransferType.ReadFiltered);

        list.AddRange(BitConverter.GetBytes(TableID));

        list.AddRange(collectionKey);

        // ReadFiltered, ReadSome and ReadAll pass 45000, 50000 and 60000 as the second argument to
        // ActivateConnection, unlike the other requests.
        byte[] array = ActivateConnection(list.ToArray(), 45000);

        if (ReportCommunicationError(array, DataTransferType.ReadFiltered))
        {
            return null;
        }

        if (null == array || _NONEERR.SequenceEqual(array))
        {
            return null;
        }

        return array;
    }

    public byte[] ReadSome(short TableID, Guid[] UniqueIDs)
    {
        List<byte> list = new List<byte>();

        list.Add((byte)DataTransferType.ReadSome);

        list.AddRange(BitConverter.GetBytes(TableID));

        foreach (Guid guid in UniqueIDs)
        {
            list.AddRange(guid.ToByteArray());
        }

        byte[] array = ActivateConnection(list.ToArray(), 50000);

        if (ReportCommunicationError(array, DataTransferType.ReadSome))
        {
            return null;
        }

        if (null == array || _NONEERR.SequenceEqual(array))
        {
            return null;
        }

        return array;
    }

    public byte[] ReadAll(short TableID)
    {
        List<byte> list = new List<byte>();

        list.Add((byte)DataTransferType.ReadAll);

        list.AddRange(BitConverter.GetBytes(TableID));

        byte[] array = ActivateConnection(list.ToArray(), 60000);

        if (ReportCommunicationError(array, DataTransferType.ReadAll))
        {
            return null;
        }

        if (null == array || _NONEERR.SequenceEqual(array))
        {
            return null;
        }

        return array;
    }

    /// <summary>
    /// The template lookup throws KeyNotFoundException if LoadTemplates has not run or the type is
    /// unknown. After the write, the GUID the server returns is copied back into the object's
    /// unique-ID property by reflection.
    /// </summary>
    public void WriteRecord(object record)
    {
        string name = record.GetType().Name;
        Template template = templates[name];

        Record newRecord = new Record(template, record);

        List<byte> list = new List<byte>();

        list.Add((byte)(byte)DataTransferType.Write);

        list.AddRange(BitConverter.GetBytes(template.GetTableID()));

        list.AddRange(template.RecordToBytes(newRecord));

        byte[] array = ActivateConnection(list.ToArray());

        if (ReportCommunicationError(array, DataTransferType.Write))
        {
            return;
        }


        // The Guid constructor needs exactly 16 bytes, which HandleWrite's reply provides.
        Guid result = new Guid(array);

        record.GetType().GetProperty(template.FieldName(template.UniqueIDField())).SetValue(record, result);
    }

    public void DeleteRecord(object record)
    {
        DateTime n = DateTime.Now;
        string name = record.GetType().Name;
        Template template = templates[name];

        Record targetRecord = new Record(template, record);

        List<byte> list = new List<byte>();

        list.Add((byte)(byte)DataTransferType.Delete);

        list.AddRange(BitConverter.GetBytes(template.GetTableID()));

        // Only the key bytes are sent, matching HandleDelete's use of RecordFromKeyBytes.
        list.AddRange(template.KeyBytes(targetRecord));
        deletePrepareTime += DateTime.Now.Subtract(n).TotalMilliseconds;
        n = DateTime.Now;

        byte[] array = ActivateConnection(list.ToArray());

        if (ReportCommunicationError(array, DataTransferType.Delete))
        {
            return;
        }
        // Send time is added only when the reply is not the error marker.
        deleteSendTime += DateTime.Now.Subtract(n).TotalMilliseconds;
    }

    /// <summary>
    /// The two markers differ in length and content, so clients can tell "nothing found" from a
    /// server-side failure.
    /// </summary>
    public static readonly byte[] _NONEERR = new byte[] { 0, 1, 0, 1 };

    static byte[] _errResult = new byte[] { 0, 0, 0, 1, 0, 1, 1, 1 };

    /// <summary>
    /// Receives the message built by ReportCommunicationError.
    /// </summary>
    public delegate void CommunicationErrorHandler(string message);
}
