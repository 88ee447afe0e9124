/*
 * Keeps records of several templates in one file, where the header and each record are encrypted
 * on their own under a key taken from a password. The constructor only opens or creates the file.
 * TryPassword must come next. It sets up the key and IV, then either checks the header or writes a
 * first one. It loads the separate index file or rebuilds the indexes by scanning every record,
 * and starts one read worker and one write worker. Read, Write and Delete queue a request and
 * block on its semaphore until a worker serves it. Close drains both queues, rewrites the header
 * with a new stamp and saves the indexes under that same stamp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using MineDex;

public class EncryptedDataFile : DataFile
{
	/// <summary>
	/// Templates by name. The header stores them, and the index file and migration look them up
	/// here.
	/// </summary>
	private Dictionary<string, RecordTemplate> templates;

	/// <summary>
	/// Reverse map from template id to name, used to resolve the id found at the start of every
	/// stored record.
	/// </summary>
	private Dictionary<short, string> templateNamesById;

	/// <summary>
	/// One index per template name, mapping each record id to its byte offset in the data file.
	/// </summary>
	private Dictionary<string, TemplateIndex> indexes;

	/// <summary>
	/// Set by ReadRecords when an id yields no record; no method here clears it again.
	/// </summary>
	private bool errorEncountered;

	private byte[] encryptionKey;

	private byte[] encryptionIv;

	private FileStream readStream;

	private FileStream writeStream;

	private string filePath;

	private string indexFilePath;

	/// <summary>
	/// Offset where the next appended record goes; the write worker advances it, and compaction and
	/// rebuild reset it.
	/// </summary>
	private long endOfData;

	/// <summary>
	/// Plaintext header size from the config; on disk the header occupies
	/// PaddedLength(headerLength) bytes, which is also where record data begins.
	/// </summary>
	private int headerLength;

	/// <summary>
	/// Tick count written into the header on every WriteHeader and saved with the index file; the
	/// index file is trusted only when both match.
	/// </summary>
	private long stamp;

	private byte[] headerData;

	private bool closing;

	/// <summary>
	/// True when the file already existed, so TryPassword must validate its header rather than
	/// create one.
	/// </summary>
	private bool wasOpened;

	private LogVerbosity logVerbosity;

	private string logFilePath;

	private const string FileSignature = "DranoVio Encrypted File Structure";

	/// <summary>
	/// While true, SaveIndexes only unloads the half-built indexes and writes no index file, so the
	/// next open rebuilds again.
	/// </summary>
	private bool rebuildingIndexes;

	/// <summary>
	/// Collects sub-indexes that a failed LoadIndexes left running, so BuildIndexes can stop them
	/// before starting over.
	/// </summary>
	private List<SubIndex> partialSubIndexes;

	private Queue<ReadRequest> readQueue;

	private Thread readThread;

	private Semaphore readSignal;

	private Queue<WriteRequest> writeQueue;

	private Thread writeThread;

	private Semaphore writeSignal;

	private int formatVersion;

	public bool ErrorEncountered => errorEncountered;

	public LogVerbosity EnableLogging
	{
		get
		{
			return logVerbosity;
		}
		set
		{
			logVerbosity = value;
		}
	}

	/// <summary>
	/// Writes only when level is at or below the configured verbosity, so lower enum values are the
	/// more important ones. Each call opens and appends to the log file.
	/// </summary>
	private void Log(string message, LogVerbosity level)
	{
		if (level <= logVerbosity)
		{
			File.AppendAllText(logFilePath, DateTime.Now.ToString() + "\t" + Enum.GetName(typeof(LogVerbosity), level) + "\t" + message + "\r\n");
		}
	}

	public EncryptedDataFile()
	{
	}

	/// <summary>
	/// The data file path must contain a dot: the log and default index paths replace everything
	/// from the last dot. For example, "d\store.mdx" gives "d\store.log" and "d\store.index". With
	/// no dot, LastIndexOf returns -1 and Substring throws.
	/// </summary>
	public EncryptedDataFile(DataFileConfig fileConfig)
	{
		config = fileConfig;
		FileID = Guid.Empty;
		templates = new Dictionary<string, RecordTemplate>();
		templateNamesById = new Dictionary<short, string>();
		indexes = new Dictionary<string, TemplateIndex>();
		filePath = fileConfig.FilePath;
		headerLength = (int)fileConfig.HeaderLength;
		logFilePath = filePath.Substring(0, filePath.LastIndexOf('.')) + ".log";
		logVerbosity = fileConfig.Logging;
		if (fileConfig.BeginReindex != null)
		{
			BeginReindex += fileConfig.BeginReindex;
		}
		if (fileConfig.EndReindex != null)
		{
			EndReindex += fileConfig.EndReindex;
		}
		if (fileConfig.UpdateReindex != null)
		{
			UpdateReindex += fileConfig.UpdateReindex;
		}
		if (string.IsNullOrEmpty(fileConfig.AlternateIndexFile))
		{
			// The derived default is written back into the caller's config object.
			fileConfig.AlternateIndexFile = fileConfig.FilePath.Substring(0, fileConfig.FilePath.LastIndexOf('.')) + ".index";
		}
		indexFilePath = fileConfig.AlternateIndexFile;
		// No decryption happens here; the streams are only opened, and the header is read later by
		// TryPassword.
		if (File.Exists(fileConfig.FilePath))
		{
			OpenExisting();
		}
		else
		{
			CreateNew();
		}
	}

	private void OpenExisting()
	{
		try
		{
			// Two handles on the same file with matching share modes, so the reader allows the
			// writer and the writer allows the reader. Any failure is reported as the file being
			// in use.
			readStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Write);
			writeStream = new FileStream(filePath, FileMode.Open, FileAccess.Write, FileShare.Read);
		}
		catch (Exception)
		{
			throw new Exception("File already in use.");
		}
		wasOpened = true;
	}

	private void CreateNew()
	{
		try
		{
			// The writer is created first because it makes the file, which the FileMode.Open
			// reader then requires.
			writeStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read);
			readStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Write);
		}
		catch (Exception)
		{
			throw new Exception("File already in use.");
		}
		wasOpened = false;
	}

	public override void Open()
	{
	}

	/// <summary>
	/// Returns false when the header does not decrypt to the signature, and starts no workers in
	/// that case. On success the order matters: ReadHeader fills the templates that
	/// InitializeIndexes needs, and a stale or missing index file falls back to a full rebuild.
	/// EndReindex fires on every successful call, even when no rebuild happened.
	/// </summary>
	public bool TryPassword(byte[] password)
	{
		InitializeKeys(password);
		// A new file has no header yet; it is written below under this password.
		bool headerValid = !WasOpened || ReadHeader();
		if (headerValid)
		{
			closing = false;
			if (WasOpened)
			{
				InitializeIndexes();
				if (!LoadIndexes(indexFilePath))
				{
					BuildIndexes();
				}
				// BuildIndexes stops early if Close set closing, leaving endOfData where the scan
				// stopped; otherwise the loaded indexes are trusted and appends go at the current
				// file end.
				if (!closing)
				{
					endOfData = writeStream.Length;
				}
			}
			else
			{
				WriteHeader();
				BuildIndexes();
			}
			Log("Ready to open file.", LogVerbosity.Detail);
			if (!closing)
			{
				StartWorkers();
				// Templates ending in "_SYS_CHANGE" are left over from an EnsureTemplates
				// migration that did not reach its compaction. Their records are deleted and the
				// file is compacted now.
				if (templates.Keys.Any((string name) => name.EndsWith("_SYS_CHANGE")))
				{
					RemoveChangedTemplates();
				}
			}
			ReindexHandler endReindex = EndReindex;
			if (endReindex != null)
			{
				endReindex();
			}
		}
		return headerValid;
	}

	public override bool TryPassword(string password)
	{
		return TryPassword(Evlatia.TextFunctions.GetKeyBytes(password));
	}

	/// <summary>
	/// The header is rewritten with a fresh stamp once the workers run. If the process then stops
	/// without Close, the saved index file keeps the old stamp, and the next open rebuilds the
	/// indexes.
	/// </summary>
	private void StartWorkers()
	{
		StartReadThread();
		StartWriteThread();
		WriteHeader();
		Log("File initialized successfully.", LogVerbosity.Detail);
	}

	/// <summary>
	/// Copies the raw encrypted bytes, so the copy opens with the same password. Both workers are
	/// paused first so no record is written or read mid-copy. Returns false only when the
	/// destination cannot be created.
	/// </summary>
	public override bool copyFile(string destinationPath)
	{
		string directoryName = Path.GetDirectoryName(destinationPath);
		if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
		{
			Directory.CreateDirectory(directoryName);
		}
		FileStream fileStream = null;
		try
		{
			fileStream = new FileStream(destinationPath, FileMode.Create);
		}
		catch
		{
		}
		if (fileStream == null)
		{
			return false;
		}
		// A null Item tells the write worker to pause. The worker releases this semaphore, and
		// after this method's WaitOne takes that count, the worker blocks on the same semaphore
		// until the Release at the end.
		Semaphore semaphore = new Semaphore(0, 1);
		WriteRequest writePause = new WriteRequest
		{
			Item = null,
			Signal = semaphore
		};
		EnqueueWrite(writePause);
		semaphore.WaitOne();
		Semaphore semaphore2 = new Semaphore(0, 1);
		ReadRequest readPause = new ReadRequest
		{
			Result = null,
			Signal = semaphore2,
			Id = Guid.Empty,
			TemplateName = null
		};
		EnqueueRead(readPause);
		semaphore2.WaitOne();
		readStream.Seek(0L, SeekOrigin.Begin);
		// Loops until Read returns 0; the final zero-length Write does nothing.
		byte[] array = new byte[10000];
		int num = 1;
		while (num > 0)
		{
			num = readStream.Read(array, 0, array.Length);
			fileStream.Write(array, 0, num);
		}
		fileStream.Close();
		fileStream.Dispose();
		// Releasing in reverse order lets each worker, blocked in its own WaitOne, resume.
		semaphore2.Release();
		semaphore.Release();
		return true;
	}

	public override bool WasOpened => wasOpened;

	public override bool IsCorrupt => false;

	public override long Count(string templateName)
	{
		return indexes[templateName].Count;
	}

	/// <summary>
	/// Blocks until the read worker answers. The result is null when the id is not in the
	/// template's index or the file is closing.
	/// </summary>
	public Record ReadRecord(Guid id, string templateName)
	{
		ReadRequest request = new ReadRequest();
		request.Id = id;
		request.TemplateName = templateName;
		request.Signal = new Semaphore(0, 1);
		EnqueueRead(request);
		request.Signal.WaitOne();
		return request.Result;
	}

	/// <summary>
	/// Missing records are left out of the list, so its positions need not match ids; Read(Guid[])
	/// keeps the nulls instead.
	/// </summary>
	public List<Record> ReadRecords(Guid[] ids, string templateName)
	{
		List<Record> list = new List<Record>();
		foreach (Guid id in ids)
		{
			Record record = ReadRecord(id, templateName);
			if (record != null)
			{
				list.Add(record);
			}
			else
			{
				errorEncountered = true;
			}
		}
		return list;
	}

	public List<Record> ReadAllRecords(string templateName)
	{
		TemplateIndex index = indexes[templateName];
		return ReadRecords(index.GetKeys(), templateName);
	}

	public Record NewRecord(string templateName)
	{
		return new Record(Templates[templateName]);
	}

	/// <summary>
	/// Setting the data rewrites the header at once, which also refreshes the stamp.
	/// </summary>
	public override byte[] HeaderData
	{
		get
		{
			return headerData;
		}
		set
		{
			headerData = value;
			WriteHeader();
		}
	}

	/// <summary>
	/// Each semaphore is released once so a worker blocked in WaitOne wakes and sees closing. The
	/// wait allows 200,000,000 ticks of 100 ns, which is 20 seconds, polling every 20 ms for both
	/// queues to empty.
	/// </summary>
	public override void Close()
	{
		closing = true;
		readSignal?.Release();
		writeSignal?.Release();
		long ticks = DateTime.Now.Ticks;
		if (readQueue != null && writeQueue != null)
		{
			while ((readQueue.Count > 0 || writeQueue.Count > 0) && DateTime.Now.Ticks - ticks < 200000000)
			{
				Thread.Sleep(20);
			}
		}
		readStream?.Close();
		if (writeStream != null)
		{
			// Header and indexes are written back only when a password opened the file, so a
			// refused password never rewrites the header under its key.
			bool unlocked = readThread != null;
			if (unlocked) WriteHeader();
			writeStream.Close();
			if (unlocked) SaveIndexes(indexFilePath);
		}
	}

	/// <summary>
	/// Plaintext layout: bytes 0 to 15 hold the signature, 16 to 23 the stamp, and 24 to 27 the
	/// length n of HeaderData. The n data bytes follow, then a 4-byte template count, then each
	/// template's schema with its 4-byte length in front. A wrong key fails the signature check,
	/// and the method returns false before touching templates.
	/// </summary>
	private bool ReadHeader()
	{
		byte[] array = new byte[PaddedLength(headerLength)];
		readStream.Seek(0L, SeekOrigin.Begin);
		readStream.Read(array, 0, array.Length);
		byte[] array2 = Decrypt(array);
		if (array2 == null)
		{
			return false;
		}
		bool result = true;
		byte[] array3 = GetSignature();
		for (int i = 0; i < array3.Length; i++)
		{
			if (array3[i] != array2[i])
			{
				result = false;
				break;
			}
		}
		if (!result)
		{
			return false;
		}
		// Templates are added, not replaced, so this must run once on empty dictionaries; a
		// duplicate name or id would throw.
		stamp = BitConverter.ToInt64(array2, 16);
		int num = BitConverter.ToInt32(array2, 24);
		int num2 = 28;
		headerData = new byte[num];
		Array.Copy(array2, num2, headerData, 0, num);
		num2 += num;
		int num3 = BitConverter.ToInt32(array2, num2);
		num2 += 4;
		for (int j = 0; j < num3; j++)
		{
			int num4 = BitConverter.ToInt32(array2, num2);
			num2 += 4;
			byte[] array4 = new byte[num4];
			Array.Copy(array2, num2, array4, 0, num4);
			RecordTemplate template = new RecordTemplate(array4, 0);
			templates.Add(template.Name, template);
			templateNamesById.Add(template.ID, template.Name);
			num2 += num4;
		}
		return true;
	}

	/// <summary>
	/// Builds the same layout that ReadHeader parses into a fixed buffer of headerLength bytes.
	/// HeaderData plus every schema must fit, or Array.Copy throws. The unused tail stays zero.
	/// </summary>
	private void WriteHeader()
	{
		byte[] array = ((headerData != null) ? headerData : new byte[0]);
		stamp = DateTime.Now.Ticks;
		byte[] array2 = new byte[headerLength];
		Array.Copy(GetSignature(), array2, 16);
		Array.Copy(BitConverter.GetBytes(stamp), 0, array2, 16, 8);
		Array.Copy(BitConverter.GetBytes(array.Length), 0, array2, 24, 4);
		Array.Copy(array, 0, array2, 28, array.Length);
		int num = 28 + array.Length;
		Array.Copy(BitConverter.GetBytes(templates.Count()), 0, array2, num, 4);
		num += 4;
		foreach (string name in templates.Keys)
		{
			byte[] array3 = Templates[name].GetSchemaBytes();
			Array.Copy(BitConverter.GetBytes(array3.Length), 0, array2, num, 4);
			num += 4;
			Array.Copy(array3, 0, array2, num, array3.Length);
			num += array3.Length;
		}
		byte[] array4 = Encrypt(array2);
		// After Close the stream cannot write, so the header write is skipped. The lock is the one
		// the write worker holds, so a header write never falls between a record's Seek and Write.
		if (writeStream.CanWrite)
		{
			lock (writeStream)
			{
				writeStream.Seek(0L, SeekOrigin.Begin);
				writeStream.Write(array4, 0, array4.Length);
			}
		}
	}

	private byte[] GetSignature()
	{
		return Evlatia.TextFunctions.GetKeyBytes(FileSignature);
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown id. ReadNextRecordBytes relies on this to stop at
	/// unreadable data.
	/// </summary>
	public RecordTemplate GetTemplate(short templateId)
	{
		return templates[templateNamesById[templateId]];
	}

	public void Compact()
	{
		BeginReindex?.Invoke();
		CompactFile();
		EndReindex?.Invoke();
	}

	/// <summary>
	/// Pauses both workers, saves a full backup, and then slides every live record down over
	/// deleted and temporary ones. Encrypted bytes are copied unchanged, because each record is
	/// encrypted on its own and does not depend on its offset.
	/// </summary>
	private void CompactFile()
	{
		WriteRequest writePause = new WriteRequest();
		writePause.Signal = new Semaphore(0, 2);
		writePause.Item = null;
		EnqueueWrite(writePause);
		writePause.Signal.WaitOne();
		ReadRequest readPause = new ReadRequest();
		readPause.Signal = new Semaphore(0, 2);
		readPause.Id = Guid.Empty;
		EnqueueRead(readPause);
		readPause.Signal.WaitOne();
		int num = 1;
		// The first backup is "<name>_backup.mlp3". When that exists, the next tries are
		// "<name>_backup2.mlp3", "<name>_backup3.mlp3" and so on, so earlier backups are never
		// overwritten.
		string text = filePath.Substring(0, filePath.LastIndexOf('.')) + "_backup.mlp3";
		while (File.Exists(text))
		{
			num++;
			text = filePath.Substring(0, filePath.LastIndexOf('.')) + "_backup" + num + ".mlp3";
		}
		UpdateReindex?.Invoke(0L, 100L, "Creating backup.");
		using (FileStream fileStream = File.Create(text))
		{
			readStream.Seek(0L, SeekOrigin.Begin);
			int num2 = 0;
			byte[] array = new byte[1024];
			for (num2 = readStream.Read(array, 0, array.Length); num2 > 0; num2 = readStream.Read(array, 0, array.Length))
			{
				fileStream.Write(array, 0, num2);
			}
		}
		// position is the read cursor and endOfData the write cursor; endOfData never passes
		// position, so no unread record is overwritten. Example: a deleted 64-byte record at P
		// followed by a live one at P+64 moves the live one to P, points its index entry at P and
		// leaves endOfData at P+64.
		endOfData = PaddedLength(headerLength);
		long position = endOfData;
		while (position < readStream.Length)
		{
			UpdateReindex?.Invoke(position, readStream.Length, "Compressing Data File - Do not stop the application until this process completes.");
			readStream.Seek(position, SeekOrigin.Begin);
			byte[] recordBytes = ReadNextRecordBytes(out var template);
			if (recordBytes == null)
			{
				break;
			}
			// Byte 2 of the decrypted record equal to 1 marks it deleted.
			bool deleted = recordBytes[2] == 1;
			int recordLength = PaddedLength(template.Length);
			if (!deleted && !template.IsTemporary)
			{
				if (endOfData != position)
				{
					byte[] rawRecord = new byte[recordLength];
					readStream.Seek(position, SeekOrigin.Begin);
					readStream.Read(rawRecord, 0, recordLength);
					writeStream.Seek(endOfData, SeekOrigin.Begin);
					writeStream.Write(rawRecord, 0, recordLength);
					// The record is decrypted only to get its key, so its index entry can be moved
					// to the new offset.
					Guid uuid = (Guid)template.DeserializeRecord(recordBytes)[template.KeyField];
					Indexes[template.Name].SetPosition(uuid, endOfData);
				}
				endOfData += recordLength;
			}
			position += recordLength;
		}
		Indexes.Values.ToList().ForEach(delegate(TemplateIndex index)
		{
			index.Commit();
		});
		// Records past an unreadable one were not moved, so the file keeps them and new records
		// go after them.
		if (position < readStream.Length)
			endOfData = writeStream.Length;
		// Truncation drops the space freed by the slide.
		writeStream.SetLength(endOfData);
		writePause.Signal.Release();
		readPause.Signal.Release();
		// Temporary templates are removed after their records were skipped above, and the header
		// is rewritten without them.
		foreach (string item in Templates.Keys.ToList())
		{
			RecordTemplate template = Templates[item];
			if (template.IsTemporary)
			{
				Templates.Remove(item);
				templateNamesById.Remove(template.ID);
				Indexes[item].Unload();
				Indexes.Remove(item);
			}
		}
		WriteHeader();
	}

	public event ReindexHandler BeginReindex;

	public event ReindexProgressHandler UpdateReindex;

	public event ReindexHandler EndReindex;

	/// <summary>
	/// Writes the stamp, the number of indexes, and then for each index its template id followed by
	/// its own data, all through one encrypting stream under the file's key and IV.
	/// </summary>
	private void SaveIndexes(string path)
	{
		if (rebuildingIndexes)
		{
			indexes.Values.AsEnumerable().ToList().ForEach(delegate(TemplateIndex index)
			{
				index.Unload();
			});
			return;
		}
		Log("Saving Indexes.", LogVerbosity.Overview);
		CryptoStream cryptoStream = new CryptoStream(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None), new RijndaelManaged().CreateEncryptor(encryptionKey, encryptionIv), CryptoStreamMode.Write);
		BinaryWriter binaryWriter = new BinaryWriter(cryptoStream);
		binaryWriter.Write(stamp);
		binaryWriter.Write(indexes.Count());
		Log("Indexes in file: " + indexes.Count().ToString() + ".", LogVerbosity.Detail);
		foreach (string name in indexes.Keys)
		{
			binaryWriter.Write(indexes[name].TemplateID);
			Log("Saving Index for: " + name + ".", LogVerbosity.Detail);
			indexes[name].Save(binaryWriter, stamp);
		}
		cryptoStream.FlushFinalBlock();
		binaryWriter.Close();
	}

	/// <summary>
	/// Returns false, and so triggers a rebuild, when the file is absent, the stamp differs from
	/// the header's, an index fails to load, or anything throws. partialSubIndexes is cleared only
	/// on success, so after a failure BuildIndexes can stop the sub-indexes that did start.
	/// </summary>
	private bool LoadIndexes(string path)
	{
		Log("Loading Indexes", LogVerbosity.Overview);
		if (File.Exists(path))
		{
			partialSubIndexes = new List<SubIndex>();
			try
			{
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
				{
					using (CryptoStream cryptoStream = new CryptoStream(stream, new RijndaelManaged().CreateDecryptor(encryptionKey, encryptionIv), CryptoStreamMode.Read))
					{
						using (BinaryReader binaryReader = new BinaryReader(cryptoStream))
						{
							long fileStamp = binaryReader.ReadInt64();
							Log("Checking stamp of primary index: stamp=" + fileStamp + ", verifystamp=" + stamp, LogVerbosity.Detail);
							if (fileStamp != stamp)
							{
								return false;
							}
							int indexCount = binaryReader.ReadInt32();
							// The loaded indexes replace the set InitializeIndexes created, and
							// are keyed by the template found through each stored id.
							indexes = new Dictionary<string, TemplateIndex>();
							for (int i = 0; i < indexCount; i++)
							{
								short templateId = binaryReader.ReadInt16();
								Log("Template ID from Index file: " + templateId, LogVerbosity.Detail);
								RecordTemplate template = GetTemplate(templateId);
								TemplateIndex index = new TemplateIndex(template, path, encryptionKey, partialSubIndexes);
								List<string> transcript;
								bool loaded = index.Load(binaryReader, stamp, out transcript);
								string text = "";
								foreach (string item in transcript)
								{
									text = text + "\t\t" + item;
								}
								Log("Subindex load transcript:\r\n" + text, LogVerbosity.Detail);
								Log("Subindex for \"" + template.Name + "\" " + (loaded ? "loaded successfully" : "failed to load"), LogVerbosity.Detail);
								if (!loaded)
								{
									return false;
								}
								indexes.Add(template.Name, index);
							}
						}
					}
				}
				partialSubIndexes = null;
				return true;
			}
			catch
			{
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Scans from the end of the header, reading each record's template id to learn its padded
	/// length, and inserts every non-deleted record at its offset. The first unreadable record
	/// truncates the file there, so its bytes and everything after it are lost. Close stops the
	/// scan early.
	/// </summary>
	private void BuildIndexes()
	{
		rebuildingIndexes = true;
		BeginReindex?.Invoke();
		Log("Building Indexes", LogVerbosity.Overview);
		if (partialSubIndexes != null)
		{
			foreach (SubIndex subIndex in partialSubIndexes)
			{
				string text = "Unloading partially loaded index: type=";
				IndexTypes indexTypes = subIndex.MyType;
				Log(text + indexTypes.ToString(), LogVerbosity.Detail);
				subIndex.IgnoreErrors = true;
				subIndex.Stop();
			}
		}
		InitializeIndexes();
		Log("Loading Empty Indexes", LogVerbosity.Overview);
		indexes.Values.ToList().ForEach(delegate(TemplateIndex index)
		{
			index.Load();
		});
		Log("Indexes Loaded", LogVerbosity.Detail);
		endOfData = PaddedLength(headerLength);
		Log("Traversing records in file.", LogVerbosity.Detail);
		UpdateReindex?.Invoke(0L, readStream.Length, "Invalid or missing file index, rebuilding.");
		while (endOfData < readStream.Length)
		{
			readStream.Seek(endOfData, SeekOrigin.Begin);
			byte[] recordBytes = ReadNextRecordBytes(out var template);
			if (recordBytes == null)
			{
				writeStream.SetLength(endOfData);
				break;
			}
			Record record = template.DeserializeRecord(recordBytes);
			if (!record.IsDeleted)
			{
				Log("Rebuilding index with existing " + template.Name + " record.", LogVerbosity.Detail);
				indexes[template.Name].Insert(record, endOfData);
			}
			endOfData += PaddedLength(template.Length);
			UpdateReindex?.Invoke(endOfData, readStream.Length, "Invalid or missing file index - " + (endOfData / 1024).ToString("N0") + "KB / " + (readStream.Length / 1024).ToString("N0") + "KB");
			if (closing)
			{
				break;
			}
		}
		foreach (string name in indexes.Keys)
		{
			indexes[name].CompleteBuild();
		}
		EndReindex?.Invoke();
		Log("Indexes Built.", LogVerbosity.Detail);
		rebuildingIndexes = false;
	}

	/// <summary>
	/// Unloads any previous indexes, then makes one empty index per known template.
	/// </summary>
	private void InitializeIndexes()
	{
		indexes.Values.ToList().ForEach(delegate(TemplateIndex index)
		{
			index.Unload();
		});
		Log("Initializing Index Objects", LogVerbosity.Overview);
		indexes = new Dictionary<string, TemplateIndex>();
		foreach (string name in templates.Keys)
		{
			Log("Initializing Template Index \"" + name + "\"", LogVerbosity.Detail);
			TemplateIndex value = new TemplateIndex(Templates[name], indexFilePath, encryptionKey, null);
			indexes.Add(name, value);
		}
	}

	/// <summary>
	/// After closing, the request is answered with a null result at once. The signal is released
	/// either way, so a waiting worker wakes. readSignal has a maximum of 500, so more than 500
	/// unserved releases throw SemaphoreFullException.
	/// </summary>
	private void EnqueueRead(ReadRequest request)
	{
		if (!closing)
		{
			lock (readQueue)
			{
				readQueue.Enqueue(request);
			}
		}
		else
		{
			request.Result = null;
			if (request.Signal != null)
			{
				request.Signal.Release();
			}
		}
		readSignal.Release();
	}

	/// <summary>
	/// Each semaphore count matches one queued request, apart from the extra counts Close releases.
	/// The loop exits once closing is set and the queue is empty.
	/// </summary>
	private void ReadWorker()
	{
		while (readSignal.WaitOne())
		{
			if (closing && readQueue.Count() < 1)
			{
				break;
			}
			ReadRequest request;
			lock (readQueue)
			{
				request = readQueue.Dequeue();
			}
			// An empty id marks a pause request. The 10 ms sleep gives the waiting caller time to
			// take the released count before this worker blocks on the same semaphore until the
			// caller releases it again.
			if (request.Id == Guid.Empty)
			{
				request.Signal.Release();
				Thread.Sleep(10);
				request.Signal.WaitOne();
				continue;
			}
			RecordTemplate template = templates[request.TemplateName];
			long position = indexes[request.TemplateName].GetPosition(request.Id);
			// A negative position means the index has no such id.
			if (position < 0)
			{
				request.Result = null;
				if (request.Signal != null)
				{
					request.Signal.Release();
				}
				continue;
			}
			readStream.Seek(position, SeekOrigin.Begin);
			byte[] data = new byte[PaddedLength(template.Length)];
			readStream.Read(data, 0, data.Length);
			data = Decrypt(data);
			request.Result = template.DeserializeRecord(data);
			if (request.Signal != null)
			{
				request.Signal.Release();
			}
		}
	}

	private void StartReadThread()
	{
		readQueue = new Queue<ReadRequest>(500);
		readSignal = new Semaphore(0, 500);
		readThread = new Thread(ReadWorker);
		readThread.Start();
	}

	private void EnqueueWrite(WriteRequest request)
	{
		if (!closing)
		{
			lock (writeQueue)
			{
				writeQueue.Enqueue(request);
			}
		}
		writeSignal.Release();
	}

	/// <summary>
	/// Chooses where a record goes: its indexed position if it already has one, else a free slot
	/// from the index, else the end of data. Offsets below 1 count as none because offset 0 is the
	/// header. New records are added to the index before the bytes are written.
	/// </summary>
	private void WriteWorker()
	{
		while (writeSignal.WaitOne())
		{
			if (closing && writeQueue.Count() < 1)
			{
				break;
			}
			WriteRequest request;
			lock (writeQueue)
			{
				request = writeQueue.Dequeue();
			}
			if (request.Item == null)
			{
				request.Signal.Release();
				Thread.Sleep(10);
				request.Signal.WaitOne();
				continue;
			}
			RecordTemplate template = request.Item.Template;
			TemplateIndex index = indexes[template.Name];
			long position = index.GetPosition(request.Item);
			bool appended = false;
			bool isNew = position < 1;
			if (position < 1)
			{
				position = index.GetFreePosition();
			}
			if (position < 1)
			{
				position = endOfData;
				appended = true;
			}
			if (isNew)
			{
				index.Add(request.Item, position);
			}
			byte[] array = template.WriteRow(request.Item);
			array = Encrypt(array);
			lock (writeStream)
			{
				// Close lets the queued writes finish; only a stream it has already closed ends
				// the worker, and the waiting caller is let go.
				if (!writeStream.CanWrite)
				{
					request.Signal?.Release();
					break;
				}
				writeStream.Seek(position, SeekOrigin.Begin);
				writeStream.Write(array, 0, array.Length);
				writeStream.Flush();
			}
			// Example: with endOfData at 5000 and a row that encrypts to 96 bytes, an appended
			// record leaves endOfData at 5096. Every write that is not an append, a new record in
			// a free slot included, ends with Remove or Update on the index.
			if (appended)
			{
				endOfData = position + array.Length;
			}
			else if (request.Item.IsDeleted)
			{
				index.Remove(request.Item);
			}
			else
			{
				index.Update(request.Item);
			}
			if (request.Signal != null)
			{
				request.Signal.Release();
			}
		}
	}

	private void StartWriteThread()
	{
		writeQueue = new Queue<WriteRequest>(500);
		writeSignal = new Semaphore(0, 500);
		writeThread = new Thread(WriteWorker);
		writeThread.Start();
	}

	/// <summary>
	/// The key is the password bytes themselves; the IV is GetKeyBytes applied to those bytes,
	/// reversed.
	/// </summary>
	private void InitializeKeys(byte[] password)
	{
		Log("Initializing Encryption Keys", LogVerbosity.Detail);
		encryptionKey = password;
		byte[] array = Evlatia.TextFunctions.GetKeyBytes(password);
		Array.Reverse(array);
		encryptionIv = array;
	}

	/// <summary>
	/// Uses RijndaelManaged's defaults, CBC with PKCS7 padding. The output is rounded up to a whole
	/// number of 16-byte blocks, with one to sixteen padding bytes added.
	/// </summary>
	private byte[] Encrypt(byte[] data)
	{
		byte[] result;
		using (MemoryStream memoryStream = new MemoryStream())
		{
			using (CryptoStream cryptoStream = new CryptoStream(memoryStream, new RijndaelManaged().CreateEncryptor(encryptionKey, encryptionIv), CryptoStreamMode.Write))
			{
				cryptoStream.Write(data, 0, data.Length);
				cryptoStream.FlushFinalBlock();
			}
			result = memoryStream.ToArray();
		}
		return result;
	}

	/// <summary>
	/// Errors from a wrong key or damaged data are swallowed, and whatever plaintext came out,
	/// possibly empty, is returned. Callers check the content, as ReadHeader does with the
	/// signature.
	/// </summary>
	private byte[] Decrypt(byte[] data)
	{
		byte[] result;
		using (MemoryStream memoryStream = new MemoryStream())
		{
			try
			{
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, new RijndaelManaged().CreateDecryptor(encryptionKey, encryptionIv), CryptoStreamMode.Write))
				{
					try
					{
						cryptoStream.Write(data, 0, data.Length);
						cryptoStream.FlushFinalBlock();
					}
					catch (Exception)
					{
					}
				}
			}
			catch
			{
			}
			result = memoryStream.ToArray();
		}
		return result;
	}

	/// <summary>
	/// Decrypts the first 32 bytes so the template id, held in the first two plaintext bytes, is
	/// known before the record's full padded length. Any failure, an unknown id included, returns
	/// null. template may still be set in that case, so callers test only the returned bytes.
	/// </summary>
	private byte[] ReadNextRecordBytes(out RecordTemplate template)
	{
		byte[] array = null;
		template = null;
		try
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, new RijndaelManaged().CreateDecryptor(encryptionKey, encryptionIv), CryptoStreamMode.Write))
				{
					byte[] array2 = new byte[32];
					readStream.Read(array2, 0, 32);
					cryptoStream.Write(array2, 0, 32);
					short templateId = BitConverter.ToInt16(memoryStream.ToArray(), 0);
					template = GetTemplate(templateId);
					array2 = new byte[PaddedLength(template.Length) - 32];
					readStream.Read(array2, 0, array2.Length);
					cryptoStream.Write(array2, 0, array2.Length);
					cryptoStream.FlushFinalBlock();
					array = memoryStream.ToArray();
				}
			}
		}
		catch (Exception)
		{
		}
		return array;
	}

	public override Dictionary<string, RecordTemplate> Templates => templates;

	public override Dictionary<string, TemplateIndex> Indexes => indexes;

	/// <summary>
	/// Blocks until the write worker has stored the record and updated its index.
	/// </summary>
	public override void Write(Record record)
	{
		WriteRequest request = new WriteRequest();
		request.Signal = new Semaphore(0, 1);
		request.Item = record;
		EnqueueWrite(request);
		request.Signal.WaitOne();
	}

	/// <summary>
	/// The record stays in the file with its deleted flag set and leaves the index. Its space is
	/// reclaimed only by compaction.
	/// </summary>
	public override void Delete(Record record)
	{
		record.IsDeleted = true;
		WriteRequest request = new WriteRequest();
		request.Signal = new Semaphore(0, 1);
		request.Item = record;
		EnqueueWrite(request);
		request.Signal.WaitOne();
	}

	public override Record Read(Guid id, string templateName)
	{
		ReadRequest request = new ReadRequest();
		request.Id = id;
		request.TemplateName = templateName;
		request.Signal = new Semaphore(0, 1);
		EnqueueRead(request);
		request.Signal.WaitOne();
		return request.Result;
	}

	/// <summary>
	/// Unlike ReadRecords, a missing record adds a null, so each list position matches its id.
	/// </summary>
	public override List<Record> Read(Guid[] ids, string templateName)
	{
		List<Record> list = new List<Record>();
		Guid[] array = ids;
		foreach (Guid id in array)
		{
			list.Add(Read(id, templateName));
		}
		return list;
	}

	public override List<Record> ReadAll(string templateName)
	{
		return Read(Indexes[templateName].GetKeys(), templateName);
	}

	/// <summary>
	/// The new id is one above the highest id in use, or 1 for the first template. Example: ids {1,
	/// 2, 5} give 6. The header is rewritten so the template persists at once.
	/// </summary>
	public override void AddTemplate(RecordTemplate template)
	{
		if (Templates.ContainsKey(template.Name))
		{
			throw new Exception("Record template with the name '" + template.Name + "' already exists in this data file.");
		}
		if (templateNamesById.Keys.Count > 0)
		{
			template.SetID((short)(templateNamesById.Keys.Max() + 1));
		}
		else
		{
			template.SetID(1);
		}
		templates.Add(template.Name, template);
		templateNamesById.Add(template.ID, template.Name);
		TemplateIndex index = new TemplateIndex(template, indexFilePath, encryptionKey, null);
		indexes.Add(template.Name, index);
		index.Load();
		WriteHeader();
	}

	/// <summary>
	/// Every template that is missing is added, and every one that is identical is kept. For each
	/// template that differs, the stored one is renamed to "&lt;name&gt;_SYS_CHANGE" and marked
	/// temporary, keeping its id and index. The new one is added under the original name, the
	/// records are copied across, and CompactFile then drops the temporary template and its
	/// records.
	/// </summary>
	public override void EnsureTemplates(List<RecordTemplate> requiredTemplates)
	{
		bool flag = true;
		List<string> list = new List<string>();
		foreach (RecordTemplate template in requiredTemplates)
		{
			bool flag2 = EnsureTemplate(template);
			if (!flag2)
			{
				list.Add(template.Name);
			}
			flag &= flag2;
		}
		if (flag)
		{
			return;
		}
		BeginReindex?.Invoke();
		UpdateReindex?.Invoke(0L, 100L, "Revising file format to support new features.");
		foreach (string item in list)
		{
			string changedName = item + "_SYS_CHANGE";
			RecordTemplate newTemplate = requiredTemplates.Single((RecordTemplate candidate) => candidate.Name == item);
			RecordTemplate oldTemplate = Templates[item];
			oldTemplate.Name = changedName;
			oldTemplate.IsTemporary = true;
			// The old template is registered under the temporary name only when no entry with that
			// name is left from an earlier run.
			if (!Templates.ContainsKey(changedName))
			{
				Templates.Add(changedName, oldTemplate);
				Indexes.Add(changedName, Indexes[item]);
				templateNamesById[oldTemplate.ID] = changedName;
			}
			Templates.Remove(item);
			Indexes.Remove(item);
			AddTemplate(newTemplate);
			MigrateRecords(changedName, item);
		}
		CompactFile();
		EndReindex?.Invoke();
	}

	/// <summary>
	/// Runs from TryPassword to finish a migration that was cut short. Every record of each
	/// leftover template is deleted, and the template is marked temporary so Compact removes it.
	/// </summary>
	private void RemoveChangedTemplates()
	{
		foreach (string item in Templates.Keys.Where((string name) => name.EndsWith("_SYS_CHANGE")))
		{
			foreach (Record record in ReadAll(item))
			{
				Delete(record);
			}
			Templates[item].IsTemporary = true;
		}
		Compact();
	}

	/// <summary>
	/// Each new field takes the old field with the same name and type, or -1 when none matches.
	/// Example: old (Id Guid, Name string, Age int) and new (Id Guid, Name string, Age long, Email
	/// string) give [0, 1, -1, -1]. Unmapped fields keep the defaults of a fresh Record. Records
	/// keep their ids only when the key field itself is mapped.
	/// </summary>
	private void MigrateRecords(string oldName, string newName)
	{
		RecordTemplate oldTemplate = Templates[oldName];
		RecordTemplate newTemplate = Templates[newName];
		int[] fieldMap = new int[newTemplate.FieldCount];
		for (int i = 0; i < newTemplate.FieldCount; i++)
		{
			bool flag = false;
			for (int j = 0; j < oldTemplate.FieldCount; j++)
			{
				if (newTemplate.FieldName(i) == oldTemplate.FieldName(j) && newTemplate.FieldType(i) == oldTemplate.FieldType(j))
				{
					fieldMap[i] = j;
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				fieldMap[i] = -1;
			}
		}
		Guid[] ids = Indexes[oldName].GetKeys();
		for (int k = 0; k < ids.Length; k++)
		{
			UpdateReindex?.Invoke(k, ids.Length, "Revising file format to support new features - Upgrading " + newName + " records.");
			Guid id = ids[k];
			Record oldRecord = Read(id, oldName);
			if (oldRecord != null)
			{
				Record newRecord = new Record(newTemplate);
				for (int l = 0; l < newTemplate.FieldCount; l++)
				{
					if (fieldMap[l] >= 0)
					{
						newRecord[l] = oldRecord[fieldMap[l]];
					}
				}
				Write(newRecord);
			}
		}
	}

	/// <summary>
	/// Returns true when the template was missing and has now been added. It also returns true when
	/// field count and, for every field, name, length, options and type all equal the stored
	/// template.
	/// </summary>
	private bool EnsureTemplate(RecordTemplate template)
	{
		if (!Templates.ContainsKey(template.Name))
		{
			AddTemplate(template);
			return true;
		}
		RecordTemplate existing = templates[template.Name];
		int fieldCount = existing.FieldCount;
		int fieldCount2 = template.FieldCount;
		bool flag = fieldCount == fieldCount2;
		if (flag)
		{
			for (int i = 0; i < existing.FieldCount; i++)
			{
				flag = flag && existing.FieldName(i) == template.FieldName(i);
				flag = flag && existing.FieldLength(i) == template.FieldLength(i);
				flag = flag && existing.FieldOptions(i) == template.FieldOptions(i);
				flag = flag && existing.FieldType(i) == template.FieldType(i);
				if (!flag)
				{
					break;
				}
			}
		}
		return flag;
	}

	public override RecordTemplate TemplateFromID(short templateId)
	{
		return GetTemplate(templateId);
	}

	public override void IgnoreCorrupt()
	{
	}

	public string FileVersion => "Nyx v." + formatVersion;

	public override bool IsLatest => false;

	/// <summary>
	/// An empty Id marks a pause request, which makes the read worker hold until its Signal is
	/// released.
	/// </summary>
	private class ReadRequest
	{
		public Semaphore Signal;

		public Record Result;

		public string TemplateName;

		public Guid Id;
	}

	/// <summary>
	/// A null Item marks a pause request, which makes the write worker hold until its Signal is
	/// released.
	/// </summary>
	private class WriteRequest
	{
		public Record Item;

		public Semaphore Signal;
	}
}
