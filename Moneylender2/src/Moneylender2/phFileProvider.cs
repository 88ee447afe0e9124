using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;

namespace Moneylender2
{
    /// <summary>
    /// The data provider over one Moneylender 2 portfolio file (.mlp). The file holds, in order:
    /// 1. the settings block, as MasterDataFile.Load reads it and MasterDataFile.Save writes it;
    /// 2. one index block (KeyOffsetIndex.Load / Save) for each MLP2ObjectTypes value, 0 to 24 in
    ///    that order. The offsets count from the start of the records area. Sub-index n of a type
    ///    holds, for each record, the value of the n-th Int64 field of the type's record class:
    ///    for payments, rates and the other loan records 1 is LoanID; for loans 1 is LenderID and
    ///    2 to 5 are Borrower1 to Borrower4;
    /// 3. the records area: each record as LoanObject.WriteTo writes it, not extended.
    /// Reads come from the file; each record written or deleted rewrites the file.
    /// </summary>
    public class phFileProvider : phDataProvider
    {
        private const int TypeCount = (int)MLP2ObjectTypes.LateFee + 1;

        private readonly string fileName;
        private FileStream stream;
        private MasterDataFile settings;
        private KeyOffsetIndex[] indexes;
        private long recordsStart;

        public phFileProvider(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// The settings block of the open portfolio.
        /// </summary>
        public MasterDataFile MasterData => settings;

        public override bool IsNetwork => false;

        public override ConnectionState ConnectionState => stream == null ? ConnectionState.Closed : ConnectionState.Open;

        public override UserAuthorityTypes Permission => settings.UserAuthority;

        public override string ConnectionString => fileName;

        /// <summary>
        /// Opens the file, or starts a new empty portfolio in it when it is empty or missing. Returns
        /// false, with the reason in Output, when the file is no portfolio or is cut short.
        /// </summary>
        public override bool Open()
        {
            Close();
            stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
            grBinR = new BinaryReader(stream);
            gwBinW = new BinaryWriter(stream);
            gsOutputString = null;
            if (stream.Length == 0)
            {
                settings = new MasterDataFile();
                indexes = new KeyOffsetIndex[TypeCount];
                for (int t = 0; t < TypeCount; t++)
                    indexes[t] = new KeyOffsetIndex();
                WriteFile(new byte[0]);
            }
            else
            {
                try
                {
                    ReadFile();
                }
                catch (Exception ex) when (ex is IOException || ex is InvalidDataException)
                {
                    gsOutputString = "The portfolio is damaged or cut short.";
                }
                if (gsOutputString != null)
                {
                    Close();
                    return false;
                }
            }
            ghHeader = new phHeader(settings);
            zzLoadCustomData();
            SetCacheSize();
            return true;
        }

        public override void Close()
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
                grBinR = null;
                gwBinW = null;
            }
        }

        private void ReadFile()
        {
            stream.Position = 0;
            settings = new MasterDataFile();
            settings.Load(grBinR);
            if (!settings.FileValid)
            {
                gsOutputString = "The file is not a Moneylender 2 portfolio.";
                return;
            }
            indexes = new KeyOffsetIndex[TypeCount];
            for (int t = 0; t < TypeCount; t++)
            {
                indexes[t] = new KeyOffsetIndex();
                indexes[t].Load(grBinR);
            }
            recordsStart = stream.Position;
            // Every indexed record must lie whole inside the file.
            for (int t = 0; t < TypeCount; t++)
            {
                if (indexes[t].Keys.Length == 0)
                    continue;
                cBLBase blank = CreateObject((MLP2ObjectTypes)t);
                if (blank == null)
                    continue;
                foreach (long offset in indexes[t].Offsets)
                {
                    if (offset < 0 || recordsStart + offset + blank.ByteLength > stream.Length)
                        throw new InvalidDataException();
                }
            }
        }

        private void WriteFile(byte[] records)
        {
            stream.Position = 0;
            settings.Save(gwBinW);
            foreach (KeyOffsetIndex index in indexes)
                index.Save(gwBinW);
            recordsStart = stream.Position;
            gwBinW.Write(records);
            gwBinW.Flush();
            stream.SetLength(stream.Position);
        }

        private byte[] ReadRecordsArea()
        {
            stream.Position = recordsStart;
            return grBinR.ReadBytes(checked((int)(stream.Length - recordsStart)));
        }

        private cBLBase ReadRecord(MLP2ObjectTypes typDataType, long offset)
        {
            cBLBase record = CreateObject(typDataType);
            if (record == null)
                return null;
            stream.Position = recordsStart + offset;
            record.ReadFrom(grBinR, false);
            return record;
        }

        /// <summary>
        /// The sub-index values of a record: its Int64 fields in field order.
        /// </summary>
        private static long[] SubIndexValues(cBLBase record)
        {
            List<long> values = new List<long>();
            for (int i = 1; i <= record.FieldCount; i++)
            {
                if (record.GetField(i).Type == MLP2BaseDataTypes.LongDataType)
                    values.Add(Conversions.ToLong(record.GetField(i).RawValue));
            }
            return values.ToArray();
        }

        /// <summary>
        /// Gets the record of that key, or null. Setting stores the record under the key, in its old
        /// place when the key is already there.
        /// </summary>
        [IndexerName("handleLoanObject")]
        public override cBLBase this[long lKey, MLP2ObjectTypes typDataType]
        {
            get
            {
                long offset = indexes[(int)typDataType][lKey];
                return offset < 0 ? null : ReadRecord(typDataType, offset);
            }
            set
            {
                value.ObjectID = lKey;
                MemoryStream record = new MemoryStream();
                value.WriteTo(new BinaryWriter(record), false);
                byte[] records = ReadRecordsArea();
                KeyOffsetIndex index = indexes[(int)typDataType];
                long offset = index[lKey];
                if (offset < 0)
                {
                    offset = records.Length;
                    Array.Resize(ref records, records.Length + (int)record.Length);
                }
                Array.Copy(record.ToArray(), 0, records, offset, record.Length);
                long[] subIndexValues = SubIndexValues(value);
                index.RemoveKey(lKey);
                if (index.Keys.Length == 0)
                    index.SubIndexCount = subIndexValues.Length;
                index.Add(lKey, offset, subIndexValues);
                WriteFile(records);
            }
        }

        public override bool get_Locked(long lKey, MLP2ObjectTypes typDataType)
        {
            return indexes[(int)typDataType].GetMarked(lKey);
        }

        public override void set_Locked(long lKey, MLP2ObjectTypes typDataType, bool value)
        {
            indexes[(int)typDataType].SetMarked(lKey, value);
        }

        /// <summary>
        /// Drops the record from its index; its bytes stay unused in the records area.
        /// </summary>
        public override void DeleteObject(long lKey, MLP2ObjectTypes typObjectType)
        {
            byte[] records = ReadRecordsArea();
            indexes[(int)typObjectType].RemoveKey(lKey);
            WriteFile(records);
        }

        /// <summary>
        /// The records of a type whose field, as text, equals sValue.
        /// </summary>
        public override cBLBase[] FindRecords(MLP2ObjectTypes eDataType, string sField, string sValue)
        {
            List<cBLBase> found = new List<cBLBase>();
            foreach (long offset in indexes[(int)eDataType].Offsets)
            {
                cBLBase record = ReadRecord(eDataType, offset);
                if (record != null && Operators.CompareString(Conversions.ToString(record[sField]), sValue, false) == 0)
                    found.Add(record);
            }
            return found.ToArray();
        }

        /// <summary>
        /// All records of a type, in their own order.
        /// </summary>
        public override cBLBase[] SortRecords(MLP2ObjectTypes eDataType)
        {
            List<cBLBase> records = new List<cBLBase>();
            foreach (long offset in indexes[(int)eDataType].Offsets)
            {
                cBLBase record = ReadRecord(eDataType, offset);
                if (record != null)
                    records.Add(record);
            }
            cBLBase[] result = records.ToArray();
            Array.Sort(result);
            return result;
        }

        /// <summary>
        /// The records of a type whose sub-index iSubindex holds lMatchValue (e.g. the payments of
        /// one loan: Payment, 1, the loan's key), in their own order.
        /// </summary>
        public override cBLBase[] SortSubindexRecords(MLP2ObjectTypes eDataType, int iSubindex, long lMatchValue)
        {
            KeyOffsetIndex index = indexes[(int)eDataType];
            if (index.Keys.Length == 0)
                return new cBLBase[0];
            long[,] matches = index.GetKeysWithSubIndexValue(iSubindex, lMatchValue);
            List<cBLBase> records = new List<cBLBase>();
            for (int i = 0; i <= matches.GetUpperBound(1); i++)
            {
                cBLBase record = ReadRecord(eDataType, matches[1, i]);
                if (record != null)
                    records.Add(record);
            }
            cBLBase[] result = records.ToArray();
            Array.Sort(result);
            return result;
        }
    }
}
