/*
 * Maps plain objects to stored records through an IRecordAccess, looking up each type's template
 * and index by the object's short type name. Writes and deletes wrap the object in a RecordPackage
 * built from its template, and reads turn packages back into objects, dropping any that come back
 * null. Predicate searches first try to narrow the candidate IDs with an index-backed filter, fall
 * back to reading every record of the type, and always re-apply the predicate in memory. Binary
 * data is split into chunk records of at most 2000 bytes each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MineDex.Connectors
{
    public partial class DataConnector : IDataConnector
    {
        /// <summary>
        /// The only state; every call goes through it, and GetSource hands out this same instance.
        /// </summary>
        IRecordAccess recordAccess;

        public DataConnector(IRecordAccess recordAccess)
        {
            this.recordAccess = recordAccess;
        }

        public void Write(object data)
        {
            Type dataType = data.GetType();
            // Templates are keyed by the type's Name, which has no namespace.
            RecordTemplate template = recordAccess.Templates[dataType.Name];
            RecordPackage package = new RecordPackage(template, data);

            recordAccess.Write(package);

            // After the write, the package's key field value is copied onto the object's property
            // that the template names for that field, so a key set on the package during the write
            // reaches the caller's object.
            string keyPropertyName = template.GetFieldName(template.KeyField);
            dataType.GetProperty(keyPropertyName).SetValue(data, package[template.KeyField], null);
        }

        public void Delete(object data)
        {
            Type dataType = data.GetType();
            RecordPackage package = new RecordPackage(recordAccess.Templates[dataType.Name], data);

            recordAccess.Delete(package);
        }

        public long Count<T>()
        {
            Type dataType = typeof(T);
            return recordAccess.Count(dataType.Name);
        }

        public T Read<T>(Guid recordId)
        {
            Type dataType = typeof(T);
            RecordPackage package;

            // An empty Guid returns default(T) without touching the store.
            if (Guid.Empty.Equals(recordId))
            {
                return default(T);
            }

            package = recordAccess.Read(recordId, dataType.Name);

            if (package == null)
            {
                return default(T);
            }

            return (T)package.ToObject(dataType);
        }

        public T[] Read<T>(Guid[] recordIds)
        {
            Type dataType = typeof(T);

            // IDs that yield no package are dropped, so the result can be shorter than recordIds.
            return recordAccess.Read(recordIds, dataType.Name).Where(p => p != null).Select(p => (T)p.ToObject(dataType)).ToArray();
        }

        public T[] Read<T>()
        {
            Type dataType = typeof(T);
            RecordIndex index = recordAccess.Indexes[dataType.Name];
            // Reads every ID the type's index lists; null packages are removed before conversion.
            List<RecordPackage> packages = recordAccess.Read(index.GetAllIds(), dataType.Name);

            packages.RemoveAll(p => p == null);

            return packages.Select(p => p == null ? default(T) : (T)p.ToObject(dataType)).ToArray();
        }

        public object Read(Guid recordId, Type targetType)
        {
            if (Guid.Empty.Equals(recordId))
            {
                return null;
            }

            // Unlike Read<T>, an unregistered type name returns null here before Templates is
            // indexed.
            if (!recordAccess.Templates.ContainsKey(targetType.Name))
            {
                return null;
            }

            RecordPackage package = recordAccess.Read(recordId, targetType.Name);

            if (package == null)
            {
                return null;
            }

            return package.ToObject(targetType);
        }

        public T[] Matches<T>(Expression<Func<T, bool>> predicate)
        {
            return FindMatches<T>(predicate);
        }

        public T FirstOrDefault<T>(Expression<Func<T, bool>> predicate)
        {
            T[] results = Matches<T>(predicate);

            if (results == null)
            {
                return default(T);
            }

            // Returns the first match in the order FindMatches produced.
            if (results.Length > 0)
            {
                return results[0];
            }

            return default(T);
        }

        public T SingleOrDefault<T>(Expression<Func<T, bool>> predicate)
        {
            T[] results = Matches<T>(predicate);

            // Exactly one match returns it, none returns default(T), and two or more throw.
            if (results.Length == 1)
            {
                return results[0];
            }
            else if (results.Length == 0)
            {
                return default(T);
            }

            throw new Exception("Request for single record returned multiple records.");
        }

        T[] FindMatches<T>(Expression<Func<T, bool>> predicate)
        {
            Type dataType = typeof(T);
            RecordTemplate template = recordAccess.Templates[dataType.Name];
            T[] results;

            // The optimizer checks the predicate against the template to decide whether an index
            // lookup can narrow the candidate IDs.
            ExpressionOptimizer optimizer = new ExpressionOptimizer(predicate, template);

            if (optimizer.CanOptimize)
            {
                try
                {
                    results = Read<T>(optimizer.CreateFilterProcess().Execute(recordAccess).ToArray());
                }
                catch
                {
                    // An index that cannot answer leaves the full read to find the matches.
                    results = Read<T>();
                }
            }
            else
            {
                results = Read<T>();
            }

            // The predicate runs over every candidate even after an index lookup, so the index
            // only has to return a superset of the true matches; on the full-read path this step
            // alone does the filtering.
            results = results.AsQueryable().Where(predicate).ToArray();

            return results;
        }

        public RecordTemplate GetTemplate<T>()
        {
            return GetTemplate(typeof(T).Name);
        }

        public RecordTemplate GetTemplate(string targetType)
        {
            return recordAccess.Templates[targetType];
        }

        public IRecordAccess GetSource()
        {
            return recordAccess;
        }

        byte[] CombineChunks(IEnumerable<BinaryChunk> chunks)
        {
            // Joins chunk payloads in enumeration order and sizes the result from the first
            // chunk's TotalByteLength; an empty sequence gives null.
            if (chunks.Count() < 1)
            {
                return null;
            }

            long totalLength = chunks.First().TotalByteLength;
            ByteBuilder builder = new ByteBuilder();

            foreach (var chunk in chunks)
            {
                builder.Append(chunk.Data);
            }

            return builder.ToArray(totalLength);
        }

        public void WriteBinary(Guid sourceRecordId, string title, byte[] data)
        {
            // DeleteBinary runs before the null check, so it happens even when data is null.
            DeleteBinary(sourceRecordId, title);

            if (data == null) { return; }

            int offset = 0;
            int blockNumber = 1;
            // Example: 4500 bytes gives ceil(2.25) = 3 blocks, written from offsets 0, 2000 and
            // 4000, with the last holding 500 bytes; an empty array gives 0 blocks and writes no
            // chunk.
            int totalBlocks = (int)Math.Ceiling((double)data.Length / 2000);

            for (; offset < data.Length; offset += 2000)
            {
                BinaryChunk chunk = new BinaryChunk();
                chunk.BlockNumber = blockNumber;
                chunk.SourceRecordID = sourceRecordId;
                chunk.Title = title;
                chunk.TotalBlocks = totalBlocks;
                // Every chunk carries the full byte length and block count, and block numbers
                // start at 1.
                chunk.TotalByteLength = data.Length;

                int length = Math.Min(2000, data.Length - offset);
                byte[] block = new byte[length];
                Array.Copy(data, offset, block, 0, length);
                chunk.Data = block;

                // Each chunk is stored through Write, so a template named BinaryChunk must be
                // registered.
                Write(chunk);

                blockNumber++;
            }
        }
    }
}
