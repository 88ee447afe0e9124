/*
 * Stores fixed-size encrypted records in a file and serves reads and writes through two background
 * threads. Callers set the key with SetKey and then call BeginEditing. BeginEditing loads the
 * per-template indexes from an encrypted index file, rebuilds them by scanning every record if
 * that fails, and only then starts the read and write threads. Read, Write and Delete queue a
 * request, release the matching loop's semaphore and wait on the request's own semaphore until the
 * loop has served it. Both loops share the per-template caches and indexes under a lock on the
 * cache dictionary. EndEditing drains the queues, wakes the loops so they can exit, and saves the
 * indexes stamped with a version that the next load must match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Threading;
using Evlatia;


internal partial class DataStore
{
    /// <summary>
    /// Templates keyed by name; each supplies the template ID, record length and the row conversion
    /// the loops use.
    /// </summary>
    internal Dictionary<string, RecordTemplate> templatesByName;

    /// <summary>
    /// Maps the 16-bit template ID, found at the start of each decrypted record and before each
    /// index in the index file, back to a name for lookup in templatesByName.
    /// </summary>
    internal Dictionary<short, string> templateNamesById;

    /// <summary>
    /// One index per template, keyed by template name; it maps record IDs to file offsets and hands
    /// out free slots for reuse.
    /// </summary>
    internal Dictionary<string, RecordIndex> indexesByName;
    /// <summary>
    /// Passed to each RecordCache when it is created.
    /// </summary>
    private const int CacheSize = 100;
    /// <summary>
    /// Keyed by template ID and created lazily by the first read or write of that template; the
    /// dictionary is also the lock both worker threads hold while serving a request.
    /// </summary>
    private Dictionary<short, RecordCache> caches = new Dictionary<short, RecordCache>();
    /// <summary>
    /// Key and IV are set only by SetKey and are used for every record and for the index file.
    /// </summary>
    private byte[] encryptionKey;
    private byte[] initVector;
    /// <summary>
    /// Offset of the first record; a rebuild starts scanning here.
    /// </summary>
    private long dataStart;
    private FileStream readStream;
    private FileStream writeStream;
    /// <summary>
    /// Offset where the next new record is appended; during a rebuild it doubles as the scan
    /// cursor, so it finishes at the end of the last record.
    /// </summary>
    private long writePosition;
    /// <summary>
    /// Set by EndEditing; public calls then refuse new work, the loops exit once their queue is
    /// empty, and a running rebuild stops early.
    /// </summary>
    private bool closing;
    /// <summary>
    /// Stays true if a rebuild is cut short, which stops SaveIndexes from saving the half-built
    /// indexes.
    /// </summary>
    private bool rebuilding;
    private IndexEventHandler rebuildStarted;
    private IndexProgressEventHandler rebuildProgress;
    private IndexEventHandler rebuildFinished;
    /// <summary>
    /// Tasks created by indexes read from the index file; left non-null only when loading failed,
    /// so the following rebuild can stop them.
    /// </summary>
    private List<IndexLoadTask> loadTasks;
    private Queue<ReadRequest> readQueue;
    private Thread readThread;
    private Semaphore readSignal;
    private Queue<WriteRequest> writeQueue;
    private Thread writeThread;
    private Semaphore writeSignal;

    public DataStore(FileStream readFile, FileStream writeFile, long dataStartPosition)
    {
        readStream = readFile;
        writeStream = writeFile;
        dataStart = dataStartPosition;
        // A file shorter than the header starts appending at dataStart; for example, length 0 and
        // dataStart 64 give 64.
        writePosition = Math.Max(writeStream.Length, dataStart);
    }

    public void SetKey(byte[] newKey)
    {
        encryptionKey = newKey;
        // The IV comes from the key and is reversed; the same IV is reused for every encryption
        // made with this key.
        initVector = TextFunctions.DeriveIV(newKey);
        Array.Reverse(initVector);
    }

    /// <summary>
    /// The version must equal the one EndEditing saved last time, otherwise the index file is
    /// ignored and rebuilt.
    /// </summary>
    public void BeginEditing(string indexPath, long version)
    {
        if (encryptionKey == null)
        {
            throw new Exception("Attempt to begin editing without first setting the encryption key.");
        }

        // Rebuilds when the file is missing or loading failed, e.g. on a version mismatch, an
        // unknown template ID or unreadable data.
        if (!File.Exists(indexPath) || !LoadIndexes(indexPath, version))
        {
            RebuildIndexes(indexPath);
        }

        // The threads start only after the indexes are ready, so neither loop sees a half-loaded
        // index.
        StartReadThread();
        StartWriteThread();
    }

    public void SetWritePosition(long position)
    {
        writePosition = position;
    }

    /// <summary>
    /// All three events use the same lock-free pattern: the compare-exchange is retried until no
    /// other thread replaced the delegate between reading it and swapping in the combined one.
    /// </summary>
    public event IndexEventHandler RebuildStarted
    {
        add
        {
            IndexEventHandler dposc = rebuildStarted;
            IndexEventHandler posc;
            do
            {
                posc = dposc;
                dposc = System.Threading.Interlocked.CompareExchange(ref rebuildStarted, posc + value, dposc);
            } while (dposc != posc);
        }
        remove
        {
            IndexEventHandler dposc = rebuildStarted;
            IndexEventHandler posc;
            do
            {
                posc = dposc;
                dposc = System.Threading.Interlocked.CompareExchange(ref rebuildStarted, posc - value, dposc);
            } while (dposc != posc);
        }
    }

    public event IndexProgressEventHandler RebuildProgress
    {
        add
        {
            IndexProgressEventHandler dposc = rebuildProgress;
            IndexProgressEventHandler posc;
            do
            {
                posc = dposc;
                dposc = System.Threading.Interlocked.CompareExchange(ref rebuildProgress, posc + value, dposc);
            } while (dposc != posc);
        }
        remove
        {
            IndexProgressEventHandler dposc = rebuildProgress;
            IndexProgressEventHandler posc;
            do
            {
                posc = dposc;
                dposc = System.Threading.Interlocked.CompareExchange(ref rebuildProgress, posc - value, dposc);
            } while (dposc != posc);
        }
    }

    public event IndexEventHandler RebuildFinished
    {
        add
        {
            IndexEventHandler dposc = rebuildFinished;
            IndexEventHandler posc;
            do
            {
                posc = dposc;
                dposc = System.Threading.Interlocked.CompareExchange(ref rebuildFinished, posc + value, dposc);
            } while (dposc != posc);
        }
        remove
        {
            IndexEventHandler dposc = rebuildFinished;
            IndexEventHandler posc;
            do
            {
                posc = dposc;
                dposc = System.Threading.Interlocked.CompareExchange(ref rebuildFinished, posc - value, dposc);
            } while (dposc != posc);
        }
    }

    private void SaveIndexes(string indexPath, long version)
    {
        // A rebuild cut short by closing only closes the indexes; nothing is written, so the index
        // file is left as it was.
        if (rebuilding)
        {
            indexesByName.Values.AsEnumerable().ToList().ForEach(s => s.Close());
            return;
        }

        try
        {
            using (FileStream FileStream = new FileStream(indexPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (CryptoStream CryptoStream = new CryptoStream(FileStream, new RijndaelManaged().CreateEncryptor(encryptionKey, initVector), CryptoStreamMode.Write))
                {
                    using (BinaryWriter BinaryWriter = new BinaryWriter(CryptoStream))
                    {
                        // Layout: version, index count, then for each index its template ID
                        // followed by the index's own data; LoadIndexes reads it back in the same
                        // order.
                        BinaryWriter.Write(version);
                        BinaryWriter.Write(indexesByName.Count());
                        foreach (string name in indexesByName.Keys)
                        {
                            BinaryWriter.Write(indexesByName[name].TemplateID);
                            indexesByName[name].Save(BinaryWriter, version);
                        }

                        // Writes the padded final block before the writer closes the stream.
                        CryptoStream.FlushFinalBlock();
                        BinaryWriter.Close();
                    }
                }
            }
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Returns false rather than throwing on any mismatch or read error; BeginEditing then
    /// rebuilds.
    /// </summary>
    private bool LoadIndexes(string indexPath, long version)
    {
        if (!File.Exists(indexPath))
        {
            return false;
        }

        // Handed to every index loaded here; cleared only on success, so RebuildIndexes finds it
        // non-null only after a failed load.
        loadTasks = new List<IndexLoadTask>();
        try
        {
            using (FileStream FileStream = new FileStream(indexPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (CryptoStream CryptoStream = new CryptoStream(FileStream, new RijndaelManaged().CreateDecryptor(encryptionKey, initVector), CryptoStreamMode.Read))
                {
                    using (BinaryReader BinaryReader = new BinaryReader(CryptoStream))
                    {
                        long storedVersion = BinaryReader.ReadInt64();
                        if (storedVersion != version)
                        {
                            return false;
                        }

                        int indexCount = BinaryReader.ReadInt32();
                        // A failure partway leaves only the indexes loaded so far; the rebuild
                        // then replaces them all through CreateIndexes.
                        indexesByName.Clear();
                        for (int i = 0; i < indexCount; i++)
                        {

                            short templateId = BinaryReader.ReadInt16();
                            RecordTemplate template;
                            // An ID missing from either dictionary throws KeyNotFoundException,
                            // which is treated as a failed load.
                            try
                            {
                                template = templatesByName[templateNamesById[templateId]];
                            }
                            catch
                            {
                                return false;
                            }

                            RecordIndex index = new RecordIndex(template, indexPath, encryptionKey, loadTasks);
                            if (!index.Load(BinaryReader, version, out var messages))
                            {
                                return false;
                            }

                            indexesByName.Add(template.Name, index);
                        }
                    }
                }
            }

            loadTasks = null;
            return true;
        }
        catch
        {
            return false;
        }
    }

    private void RebuildIndexes(string indexPath)
    {
        rebuilding = true;
        rebuildStarted?.Invoke();
        // Stops tasks left by the failed load; IgnoreErrors is set first so stopping them is not
        // reported as an error.
        if (loadTasks != null)
        {
            foreach (IndexLoadTask item in loadTasks)
            {
                item.IgnoreErrors = true;
                item.Stop();
            }
        }

        // Closes any old indexes and starts an empty one per template; no load tasks are passed.
        CreateIndexes(indexPath);
        indexesByName.Values.AsEnumerable().ToList().ForEach(s => s.BeginRebuild());
        // After the scan the cursor sits at the end of the file, ready for appends.
        writePosition = dataStart;
        rebuildProgress?.Invoke(0L, readStream.Length, "Invalid or missing file index, rebuilding.");
        int count = 0;
        while (writePosition < readStream.Length)
        {
            // ReadRecord reads from the current stream position, so each record needs its own
            // seek.
            readStream.Seek(writePosition, SeekOrigin.Begin);
            RecordTemplate template;
            byte[] data = ReadRecord(out template);
            // Null means the record could not be decrypted or named an unknown template; the whole
            // rebuild fails.
            if (data == null)
            {
                throw new Exception("Bad record in file, unable to build index.");
            }

            Record record = template.Deserialize(data);
            // Deleted records keep their slot in the file but are left out of the index.
            if (!record.IsDeleted)
            {
                indexesByName[template.Name].AddEntry(record, writePosition);
            }

            // Each slot is the padded length of its template; a 40-byte template advances the
            // cursor by 48.
            writePosition += GetPaddedLength(template.Length);
            // The post-increment reports on the first record and then on every 5000th after it.
            if (count++ % 5000 == 0)
            {
                rebuildProgress?.Invoke(writePosition, readStream.Length, "Invalid or missing file index - " + (writePosition / 1024).ToString("N0") + "KB / " + (readStream.Length / 1024).ToString("N0") + "KB");
            }

            // Returning here skips EndRebuild and leaves rebuilding true, so SaveIndexes will not
            // save these indexes.
            if (closing)
            {
                return;
            }
        }

        foreach (string name in indexesByName.Keys)
        {
            indexesByName[name].EndRebuild();
        }

        rebuildFinished?.Invoke();
        rebuilding = false;
    }

    private void CreateIndexes(string indexPath)
    {
        indexesByName.Values.AsEnumerable().ToList().ForEach(s => s.Close());
        indexesByName.Clear();
        foreach (string name in templatesByName.Keys)
        {
            RecordIndex index = new RecordIndex(templatesByName[name], indexPath, encryptionKey, null);
            indexesByName.Add(name, index);
        }
    }

    /// <summary>
    /// Throws while closing; each enqueued request gets exactly one semaphore release, so the loop
    /// dequeues once per wake.
    /// </summary>
    public void QueueRead(ReadRequest request)
    {
        if (closing)
        {
            throw new Exception("The file is closing and cannot honor additional read requests.");
        }

        lock (readQueue)
        {
            readQueue.Enqueue(request);
        }

        readSignal.Release();
    }

    private void ReadLoop()
    {
        while (true)
        {
            readSignal.WaitOne();
            // EndEditing's extra release wakes an idle loop; it exits only when the queue is
            // empty, so already queued requests are still served.
            if (closing && readQueue.Count() < 1)
            {
                break;
            }

            ReadRequest request;
            lock (readQueue)
            {
                request = readQueue.Dequeue();
            }

            // An empty-ID request pauses the read thread: it releases Done, sleeps 10 ms so the
            // waiting caller can take that release, then blocks on the same semaphore until it is
            // released again.
            if (request.Id == Guid.Empty)
            {
                request.Done.Release();
                Thread.Sleep(10);
                request.Done.WaitOne();
                continue;
            }

            RecordTemplate template = templatesByName[request.TemplateName];
            // The read and write threads share the caches and indexes, so each handles a whole
            // request under this lock, and a read cannot cache a record older than a write's.
            lock (caches)
            {
                // A cache hit answers without touching the file.
                if (caches.ContainsKey(template.ID))
                {
                    object cached = caches[template.ID].Get(request.Id);
                    if (cached != null)
                    {
                        request.Result = (Record)cached;
                        request.Done.Release();
                        continue;
                    }
                }

                long position = indexesByName[request.TemplateName].GetPosition(request.Id);
                // A negative position means the ID is not in the index; the caller gets null.
                if (position < 0)
                {
                    request.Result = null;
                    request.Done.Release();
                    continue;
                }

                readStream.Seek(position, SeekOrigin.Begin);
                // Reads the whole padded slot so the decryptor receives complete blocks.
                byte[] data = new byte[GetPaddedLength(template.Length)];
                readStream.Read(data, 0, data.Length);
                data = Decrypt(data);
                request.Result = template.Deserialize(data);
                if (!caches.ContainsKey(template.ID))
                {
                    caches.Add(template.ID, new RecordCache(CacheSize));
                }

                // Every record read from the file is cached under its requested ID.
                caches[template.ID].Put(request.Result, request.Id);
            }
            // Read always sets Done; the check covers requests queued directly.
            if (request.Done != null)
            {
                request.Done.Release();
            }
        }
    }

    private void StartReadThread()
    {
        readQueue = new Queue<ReadRequest>(500);
        // At most 500 releases can be outstanding; one more unserved request makes Release throw
        // SemaphoreFullException.
        readSignal = new Semaphore(0, 500);
        readThread = new Thread(ReadLoop);
        readThread.Start();
    }

    /// <summary>
    /// Done is released once Result is set; Result stays null when the ID is not indexed.
    /// </summary>
    internal class ReadRequest
    {
        public Semaphore Done;
        public Record Result;
        public string TemplateName;
        public Guid Id;
    }

    /// <summary>
    /// Unlike QueueRead, a write queued while closing is dropped without an error.
    /// </summary>
    public void QueueWrite(WriteRequest request)
    {
        if (closing)
        {
            return;
        }

        lock (writeQueue)
        {
            writeQueue.Enqueue(request);
        }

        writeSignal.Release();
    }

    private void WriteLoop()
    {
        while (true)
        {
            writeSignal.WaitOne();
            if (closing && writeQueue.Count() < 1)
            {
                break;
            }
            WriteRequest request;
            lock (writeQueue)
            {
                request = writeQueue.Dequeue();
            }

            // A request without a record pauses the write thread, in the same way as the empty-ID
            // read request.
            if (request.Record == null)
            {
                request.Done.Release();
                Thread.Sleep(10);
                request.Done.WaitOne();
                continue;
            }

            RecordTemplate template = request.Record.Template;
            lock (caches)
            {
                RecordIndex index = indexesByName[template.Name];
                long position = index.GetPosition(request.Record);
                bool appended = false;
                // Below 1 means the record has no slot yet; a free slot from the index is tried
                // before appending.
                if (position < 1)
                {
                    position = index.GetFreePosition();
                }

                if (position < 1)
                {
                    position = writePosition;
                    appended = true;
                }

                // The returned ID is used as the cache key below.
                Guid id = index.AssignPosition(request.Record, position);
                byte[] data = template.WriteRow(request.Record);
                data = Encrypt(data);
                // Seek and write must not be split, so the stream is locked around both.
                lock (writeStream)
                {
                    writeStream.Seek(position, SeekOrigin.Begin);
                    writeStream.Write(data, 0, data.Length);
                    // Flushing makes the bytes reach the file, so later reads through the separate
                    // read stream see them.
                    writeStream.Flush();
                }

                // For an appended record only the end offset moves; a record written in place is
                // marked deleted or updated in its index.
                if (appended)
                {
                    writePosition = position + data.Length;
                }
                else if (request.Record.IsDeleted)
                {
                    index.MarkDeleted(request.Record);
                }
                else
                {
                    index.MarkUpdated(request.Record);
                }

                if (!caches.ContainsKey(template.ID))
                {
                    caches.Add(template.ID, new RecordCache(CacheSize));
                }

                // A deleted record is evicted, so a later read goes to the index instead of
                // returning it from the cache.
                if (request.Record.IsDeleted)
                {
                    caches[template.ID].Remove(id);
                }
                else
                {
                    caches[template.ID].Put(request.Record, id);
                }
            }


            if (request.Done != null)
            {
                request.Done.Release();
            }
        }
    }

    private void StartWriteThread()
    {
        writeQueue = new Queue<WriteRequest>(500);
        // Same 500-request limit as the read queue.
        writeSignal = new Semaphore(0, 500);
        writeThread = new Thread(WriteLoop);
        writeThread.Start();
    }

    /// <summary>
    /// Record null marks a pause request; Done, if set, is released after the record is written.
    /// </summary>
    internal class WriteRequest
    {
        public Record Record;
        public Semaphore Done;
    }

    /// <summary>
    /// The timestamp serves both as the start of the drain deadline and as the version saved with
    /// the indexes.
    /// </summary>
    public void EndEditing(long timestamp, string indexPath)
    {
        closing = true;

        if (readQueue != null && writeQueue != null)
        {
            // Waits up to 200,000,000 ticks, 20 seconds at 100 ns per tick, measured from
            // timestamp rather than from this call.
            while ((readQueue.Count > 0 || writeQueue.Count > 0) && DateTime.Now.Ticks - timestamp < 200000000L)
            {
                Thread.Sleep(20);
            }
        }

        // One release each wakes an idle loop so it sees closing and exits.
        readSignal?.Release();
        writeSignal?.Release();
        // The next BeginEditing must pass this same timestamp as its version to reuse these
        // indexes.
        SaveIndexes(indexPath, timestamp);
    }

    /// <summary>
    /// With the provider's default PKCS7 padding the output length equals GetPaddedLength of the
    /// input length; 40 bytes become 48.
    /// </summary>
    public byte[] Encrypt(byte[] plain)
    {
        byte[] result;
        using (MemoryStream MemoryStream = new MemoryStream())
        {
            using (CryptoStream CryptoStream = new CryptoStream(MemoryStream, new RijndaelManaged().CreateEncryptor(encryptionKey, initVector), CryptoStreamMode.Write))
            {
                CryptoStream.Write(plain, 0, plain.Length);
                CryptoStream.FlushFinalBlock();
            }

            result = MemoryStream.ToArray();
        }

        return result;
    }

    /// <summary>
    /// Decrypts in write mode so padding is removed; if decryption throws, whatever plaintext had
    /// already been emitted is returned, possibly empty.
    /// </summary>
    public byte[] Decrypt(byte[] encrypted)
    {
        byte[] result;
        using (MemoryStream MemoryStream = new MemoryStream())
        {
            try
            {
                using (CryptoStream CryptoStream = new CryptoStream(MemoryStream, new RijndaelManaged().CreateDecryptor(encryptionKey, initVector), CryptoStreamMode.Write))
                {
                    try
                    {
                        CryptoStream.Write(encrypted, 0, encrypted.Length);
                        CryptoStream.FlushFinalBlock();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            catch
            {
            }

            result = MemoryStream.ToArray();
        }

        return result;
    }

    /// <summary>
    /// Reads up to length plaintext bytes through a read-mode stream; returns null if decryption
    /// throws.
    /// </summary>
    private byte[] Decrypt(byte[] encrypted, int length)
    {
        byte[] result = null;
        try
        {
            using (MemoryStream inbuf = new MemoryStream(encrypted))
            {
                using (CryptoStream CryptoStream = new CryptoStream(inbuf, new RijndaelManaged().CreateDecryptor(encryptionKey, initVector), CryptoStreamMode.Read))
                {
                    byte[] buffer = new byte[length];
                    CryptoStream.Read(buffer, 0, length);
                    result = buffer;
                }
            }
        }
        catch
        {
        }

        return result;
    }

    /// <summary>
    /// Reads one record starting at the current read-stream position and advances that position
    /// past the slot; returns null if anything fails.
    /// </summary>
    public byte[] ReadRecord(out RecordTemplate template)
    {
        byte[] result = null;
        template = null;
        try
        {
            using (MemoryStream MemoryStream = new MemoryStream())
            {
                using (CryptoStream CryptoStream = new CryptoStream(MemoryStream, new RijndaelManaged().CreateDecryptor(encryptionKey, initVector), CryptoStreamMode.Write))
                {
                    // The decryptor holds back its last block until it knows whether padding
                    // follows, so 32 bytes are written to get at least the first 16-byte block,
                    // whose first two bytes are the template ID.
                    byte[] buffer = new byte[32];
                    readStream.Read(buffer, 0, 32);
                    CryptoStream.Write(buffer, 0, 32);
                    short templateId = BitConverter.ToInt16(MemoryStream.ToArray(), 0);

                    template = templatesByName[templateNamesById[templateId]];
                    // Reads the rest of the padded slot now that the template gives its length.
                    buffer = new byte[GetPaddedLength(template.Length) - 32];
                    readStream.Read(buffer, 0, buffer.Length);
                    CryptoStream.Write(buffer, 0, buffer.Length);
                    CryptoStream.FlushFinalBlock();
                    result = MemoryStream.ToArray();
                }
            }
        }
        catch (Exception e)
        {
        }

        return result;
    }

    public static int GetPaddedLength(int length)
    {
        // Always adds at least one byte before rounding up to 16, matching PKCS7 padding: 15 gives
        // 16, 16 gives 32, 40 gives 48.
        return (int)(Math.Ceiling((double)(length + 1) / 16.0) * 16.0);
    }

    public Dictionary<string, RecordTemplate> Templates => templatesByName;

    public Dictionary<string, RecordIndex> Indexes => indexesByName;

    /// <summary>
    /// A null record passes the first check even while closing, but QueueWrite then drops it and no
    /// wait follows.
    /// </summary>
    public void Write(Record record)
    {
        if (closing && record != null)
        {
            return;
        }

        WriteRequest request = new WriteRequest();
        request.Done = new Semaphore(0, 1);
        request.Record = record;
        QueueWrite(request);
        if (!closing)
        {
            request.Done.WaitOne();
        }
    }

    public void Delete(Record record)
    {
        if (closing)
        {
            return;
        }

        // The flag is set on the caller's own object; the record stays in its slot with the flag
        // written, and rebuilds skip it.
        record.IsDeleted = true;
        WriteRequest request = new WriteRequest();
        request.Done = new Semaphore(0, 1);
        request.Record = record;
        QueueWrite(request);
        request.Done.WaitOne();
    }

    public Record Read(Guid id, string templateName)
    {
        if (closing)
        {
            return null;
        }

        ReadRequest request = null;
        Guid empty = Guid.Empty;
        // An empty ID returns null without queueing, so this method never sends the read loop's
        // pause request.
        if (empty.Equals(id))
        {
            return null;
        }

        request = new ReadRequest();
        request.Id = id;
        request.TemplateName = templateName;
        request.Done = new Semaphore(0, 1);
        QueueRead(request);
        request.Done.WaitOne();
        return request.Result;
    }

    public List<Record> Read(Guid[] ids, string templateName)
    {
        List<Record> list = new List<Record>();
        Guid[] array = ids;
        foreach (Guid id in array)
        {
            list.Add(Read(id, templateName));
        }

        // Missing records are dropped, so the list can be shorter than ids and its positions need
        // not match theirs.
        if (list.Any((Record r) => r == null))
        {
            list.RemoveAll((Record r) => r == null);
        }

        return list;
    }


    public List<Record> ReadAll(string templateName)
    {
        // Reads every ID the template's index currently holds, one blocking request each.
        return Read(Indexes[templateName].GetIds(), templateName);
    }
}
