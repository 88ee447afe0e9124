using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MineDex.API;

namespace MineDex
{
    /// <summary>
    /// The index of one table: record key to file position, the free slots left by deleted rows,
    /// and one field index per indexed column (SortedFileIndex for IndexTypes.SortedFileIndex, the
    /// in-memory sorted index for the other kinds). New records get their key here on first write.
    /// Saved inside the encrypted index file after its table ID; a SortedFileIndex keeps its
    /// entries in a file of its own beside it, stamped with the same version.
    /// </summary>
    public class TableIndex
    {
        DataTable template;
        string indexPath;
        byte[] key;
        List<Indexer> loadTasks;
        RapidDictionary<Guid, long> positions = new RapidDictionary<Guid, long>(-1L);
        List<long> freePositions = new List<long>();
        Dictionary<int, Indexer> fieldIndexes = new Dictionary<int, Indexer>();
        Dictionary<int, RecordList> fileIndexCounts = new Dictionary<int, RecordList>();

        public TableIndex(DataTable template, string indexPath, byte[] key, List<Indexer> loadTasks)
        {
            this.template = template;
            this.indexPath = indexPath;
            this.key = key;
            this.loadTasks = loadTasks;
        }

        public short TemplateID => template.ID;

        public long Count => positions.Count();

        #region Loading and saving

        /// <summary>
        /// Starts an empty index with empty field indexes.
        /// </summary>
        public void NewFile()
        {
            positions = new RapidDictionary<Guid, long>(-1L);
            lock (freePositions) freePositions.Clear();
            for (int field = 0; field < template.FieldCount; field++)
            {
                if (template.GetIndexType(field) == IndexTypes.None) continue;
                if (template.GetIndexType(field) == IndexTypes.SortedFileIndex)
                {
                    string path = FieldIndexPath(field);
                    if (File.Exists(path)) File.Delete(path);
                    SortedFileIndex fileIndex = NewFileIndex(field);
                    fileIndex.Open(path, key, 0);
                    fieldIndexes[field] = fileIndex;
                }
                else
                {
                    fieldIndexes[field] = new EvlatiaMemoryIndexSortedMemory(template.GetFieldType(field));
                }
            }
        }

        public void Load() => NewFile();

        public void BeginRebuild() => NewFile();

        public bool Load(BinaryReader reader, long version, out List<string> messages)
        {
            messages = new List<string>();
            long count = reader.ReadInt64();
            Guid[] ids = new Guid[count];
            long[] places = new long[count];
            for (long i = 0; i < count; i++)
            {
                ids[i] = new Guid(reader.ReadBytes(16));
                places[i] = reader.ReadInt64();
            }
            positions = count > 0 ? new RapidDictionary<Guid, long>(-1L, ids, places) : new RapidDictionary<Guid, long>(-1L);
            messages.Add(count + " record positions.");

            int freeCount = reader.ReadInt32();
            lock (freePositions)
            {
                freePositions.Clear();
                for (int i = 0; i < freeCount; i++) freePositions.Add(reader.ReadInt64());
            }

            int indexCount = reader.ReadInt32();
            for (int i = 0; i < indexCount; i++)
            {
                int field = reader.ReadInt32();
                IndexTypes type = (IndexTypes)reader.ReadByte();
                if (field >= template.FieldCount || template.GetIndexType(field) != type)
                {
                    messages.Add("Field " + field + " is no longer indexed as " + type + ".");
                    return false;
                }
                if (type == IndexTypes.SortedFileIndex)
                {
                    SortedFileIndex fileIndex = NewFileIndex(field);
                    fileIndexCounts[field].Count = reader.ReadInt64();
                    loadTasks?.Add(fileIndex);
                    fieldIndexes[field] = fileIndex;
                    if (!fileIndex.Open(FieldIndexPath(field), key, version))
                    {
                        messages.Add("Field index file of " + template.GetFieldName(field) + " is out of date.");
                        return false;
                    }
                }
                else
                {
                    EvlatiaMemoryIndexSortedMemory memoryIndex = new EvlatiaMemoryIndexSortedMemory(template.GetFieldType(field));
                    loadTasks?.Add(memoryIndex);
                    fieldIndexes[field] = memoryIndex;
                    memoryIndex.ReadSecondaryIndex(reader);
                }
                messages.Add("Field index of " + template.GetFieldName(field) + " loaded.");
            }

            for (int field = 0; field < template.FieldCount; field++)
            {
                if (template.GetIndexType(field) != IndexTypes.None && !fieldIndexes.ContainsKey(field))
                {
                    messages.Add("Field " + template.GetFieldName(field) + " has no saved index.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the index and closes its field indexes; it is the last thing done with it.
        /// </summary>
        public void Save(BinaryWriter writer, long version)
        {
            Guid[] ids = positions.ListOfKeys();
            long[] places = positions.ListOfValues();
            writer.Write((long)ids.Length);
            for (long i = 0; i < ids.Length; i++)
            {
                writer.Write(ids[i].ToByteArray());
                writer.Write(places[i]);
            }

            lock (freePositions)
            {
                writer.Write(freePositions.Count);
                foreach (long position in freePositions) writer.Write(position);
            }

            writer.Write(fieldIndexes.Count);
            foreach (int field in fieldIndexes.Keys)
            {
                writer.Write(field);
                writer.Write((byte)fieldIndexes[field].MyType);
                if (fieldIndexes[field] is SortedFileIndex fileIndex)
                {
                    writer.Write(fileIndexCounts[field].Count);
                    fileIndex.Create(version);
                }
                else
                {
                    ((EvlatiaMemoryIndexSortedMemory)fieldIndexes[field]).WriteSecondaryIndex(writer);
                }
            }
            Close();
        }

        /// <summary>
        /// Stops the field indexes (a SortedFileIndex closes its file).
        /// </summary>
        public void Close()
        {
            foreach (Indexer index in fieldIndexes.Values) index.Stop();
            fieldIndexes.Clear();
        }

        public void Unload() => Close();

        public void CloseIndex() => Close();

        /// <summary>
        /// After a compaction every live row has its new place and no gaps are left, so the free
        /// slots are forgotten.
        /// </summary>
        public void Commit()
        {
            lock (freePositions) freePositions.Clear();
        }

        public void Write() => Commit();

        #endregion

        #region Positions

        /// <summary>
        /// Adds a record found while rebuilding the index from the data file.
        /// </summary>
        public void AddEntry(DynamicRecord record, long position)
        {
            Guid id = (Guid)record[template.KeyField];
            positions.Set(id, position);
            foreach (int field in fieldIndexes.Keys)
                Request(field, IndexRequestType.BulkInsert, record[field], id);
        }

        public void Insert(DynamicRecord record, long position) => AddEntry(record, position);

        public void EndRebuild()
        {
            foreach (int field in fieldIndexes.Keys)
                Request(field, IndexRequestType.BulkInsertComplete, null, Guid.Empty);
        }

        public void CompleteBuild() => EndRebuild();

        public long GetPosition(Guid id) => positions.Get(id);

        public long GetPosition(DynamicRecord record) => GetPosition((Guid)record[template.KeyField]);

        /// <summary>
        /// Hands out a slot left by a deleted row, or 0 when there is none.
        /// </summary>
        public long GetFreePosition()
        {
            lock (freePositions)
            {
                if (freePositions.Count < 1) return 0;
                long position = freePositions[freePositions.Count - 1];
                freePositions.RemoveAt(freePositions.Count - 1);
                return position;
            }
        }

        /// <summary>
        /// Places a record at a position: a record without a key gets a new one, and a record new
        /// to this table is added to the field indexes. Returns the key.
        /// </summary>
        public Guid AssignPosition(DynamicRecord record, long position)
        {
            Guid id = (Guid)record[template.KeyField];
            if (id == Guid.Empty)
            {
                id = Guid.NewGuid();
                record[template.KeyField] = id;
            }
            if (record.IsDeleted) return id;

            bool isNew = !positions.Exists(id);
            positions.Set(id, position);
            if (isNew)
            {
                foreach (int field in fieldIndexes.Keys)
                    Request(field, IndexRequestType.Insert, record[field], id);
            }
            return id;
        }

        public void Add(DynamicRecord record, long position) => AssignPosition(record, position);

        public void SetPosition(Guid id, long position) => positions.SetWhereKeyExists(id, position);

        public bool Update(Guid id, long position) => positions.SetWhereKeyExists(id, position);

        /// <summary>
        /// Brings the field indexes up to the record's current values.
        /// </summary>
        public void MarkUpdated(DynamicRecord record)
        {
            Guid id = (Guid)record[template.KeyField];
            foreach (int field in fieldIndexes.Keys)
                Request(field, IndexRequestType.Change, record[field], id);
        }

        public void Update(DynamicRecord record) => MarkUpdated(record);

        /// <summary>
        /// Forgets a deleted record; its slot can be reused.
        /// </summary>
        public void MarkDeleted(DynamicRecord record)
        {
            Guid id = (Guid)record[template.KeyField];
            long position = positions.Get(id);
            if (position < 0) return;
            positions.RemoveByKey(id);
            lock (freePositions) freePositions.Add(position);
            foreach (int field in fieldIndexes.Keys)
                Request(field, IndexRequestType.Remove, record[field], id);
        }

        public void Remove(DynamicRecord record) => MarkDeleted(record);

        public Guid[] GetIds() => positions.ListOfKeys();

        public Guid[] GetAllIds() => GetIds();

        public Guid[] GetKeys() => GetIds();

        public Guid[] GetAllRecords() => GetIds();

        public Guid[] GetDictionaryKeys() => GetIds();

        #endregion

        #region Queries

        /// <summary>
        /// The keys of the records whose field compares with the value as asked. The key field
        /// answers exact matches itself; other fields need an index, or this throws.
        /// </summary>
        public Guid[] Find(IndexRequestType type, object value, string fieldName)
        {
            int field = template.GetFieldIndex(fieldName);
            if (field == template.KeyField && type == IndexRequestType.ExactMatch)
            {
                Guid id = (Guid)StoredValue(field, value);
                return positions.Exists(id) ? new[] { id } : new Guid[0];
            }
            if (!fieldIndexes.ContainsKey(field))
                throw new Exception("The field '" + fieldName + "' of " + template.Name + " has no index.");

            Guid[] results = Request(field, type, value, Guid.Empty);
            if (results == null)
                throw new Exception("The index of '" + fieldName + "' could not answer the request.");
            return results;
        }

        /// <summary>
        /// A value as the table stores it (e.g. an enum as its byte, a text cut to its length),
        /// so index keys of one field always compare with each other.
        /// </summary>
        object StoredValue(int field, object value)
        {
            int position = 0;
            FieldTypes type = template.GetFieldType(field);
            int length = template.GetFieldLength(field);
            return DataTable.ReadValue(DataTable.WriteValue(value, type, length), ref position, type, length);
        }

        Guid[] Request(int field, IndexRequestType type, object value, Guid id)
        {
            Indexer index = fieldIndexes[field];
            if (index is SortedFileIndex && (type == IndexRequestType.Insert || type == IndexRequestType.BulkInsert))
                fileIndexCounts[field].Count++;
            object key = type == IndexRequestType.BulkInsertComplete ? null : StoredValue(field, value);
            Guid[] results = new EvlatiaIndexRequest(index, type, key, id).Results;
            if (index is SortedFileIndex && type == IndexRequestType.Remove)
                fileIndexCounts[field].Count--;
            return results;
        }

        string FieldIndexPath(int field) => indexPath + "." + template.ID + "." + field;

        SortedFileIndex NewFileIndex(int field)
        {
            fileIndexCounts[field] = new RecordList();
            return new SortedFileIndex(fileIndexCounts[field], template.GetFieldType(field), template.GetFieldLength(field));
        }

        #endregion
    }
}
