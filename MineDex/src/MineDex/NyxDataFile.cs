/*
 * Manages one encrypted data file with a fixed header and a record area behind it, which
 * NyxMultiRecordFile handles. The header holds a descriptor, a file ID, ten 48-byte user key
 * slots, a session stamp, a dirty byte, a template area and an application header block. The
 * constructor opens or creates the file on two FileStreams, one for reading and one for writing,
 * which every method shares and guards with lock. For an existing file, TryPassword must succeed
 * before Open, because Open does nothing until the file key is known; a new file gets a random key
 * when it is created. Template changes go through EnsureTemplates, which copies old records into
 * the new layout and then runs CompressFile to squeeze out blank and temporary records behind a
 * backup copy and a dirty byte.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace MineDex
{
    public class NyxDataFile : NyxFile
    {
        /// <summary>
        /// Header layout by byte offset: 0–15 descriptor, 16–31 file ID, 32–511 user slots, 512–519
        /// session ticks, 520 dirty byte, 521–524 header data length, then the template area from
        /// 529. The template area is 100000 bytes, so 529 + 100000 gives 100529, where the header
        /// data block starts.
        /// </summary>
        private const int HEADER_DATA_START = 100529;
        /// <summary>
        /// Records begin after the header data block, so with a HeaderLength of 1024 they start at
        /// 100529 + 1024 = 101553; a different HeaderLength for an existing file moves this
        /// boundary.
        /// </summary>
        private long RECORD_START => HEADER_DATA_START + config.HeaderLength;
        public const int FILE_VERSION = 1;
        /// <summary>
        /// Ten slots of 48 bytes starting at offset 32 end exactly at 512, the offset of the
        /// session stamp, so a larger count would run into it.
        /// </summary>
        public const int MAX_USERS = 10;

        public NyxFileDescriptor Descriptor { get; set; }
        NyxMultiRecordFile records { get; set; }

        public override Dictionary<string, AlternateIndex> Indexes => indexes;
        public override Dictionary<string, RecordTemplate> Templates => templates;

        /// <summary>
        /// Slots stay null until ZeroOutSupportData or ReadPasswordStorageData fills them; a slot
        /// number outside 0–9 throws IndexOutOfRangeException in the slot methods.
        /// </summary>
        public NyxUserFileInfo[] usersInfo = new NyxUserFileInfo[MAX_USERS];

        Dictionary<string, RecordTemplate> templates;
        /// <summary>
        /// Maps a template ID back to its name; it is changed alongside templates on every add and
        /// removal, so TemplateFromID and the record layer can resolve stored IDs.
        /// </summary>
        Dictionary<short, string> templateIDs;
        Dictionary<string, AlternateIndex> indexes;
        /// <summary>
        /// Built on first use by ConvertibleTypes.
        /// </summary>
        Dictionary<FieldTypes, List<FieldTypes>> ctypes;

        /// <summary>
        /// Both streams are on the same path and keep independent positions, so each access seeks
        /// first and holds a lock on its own stream.
        /// </summary>
        FileStream reader;
        FileStream writer;

        /// <summary>
        /// The file key: 16 random bytes for a new file; for an opened file it is null until
        /// TryPassword replaces it with the value a matching slot yields.
        /// </summary>
        byte[] password;

        /// <summary>
        /// Both start with a count of zero, so WaitOne in PauseIndex blocks until the semaphore is
        /// released through the lock request handed to records; ResumeIndex releases both
        /// afterwards.
        /// </summary>
        Semaphore readlock = new Semaphore(0, 1);
        Semaphore writelock = new Semaphore(0, 1);

        /// <summary>
        /// True when an existing file was opened; Open then reads templates and the stored session
        /// stamp, which a new file does not have yet.
        /// </summary>
        bool wasOpened = false;
        /// <summary>
        /// Read from the dirty byte at offset 520 when the file is opened; IgnoreCorrupt clears
        /// that byte on disk but not this field.
        /// </summary>
        bool isCorrupt = false;

        private const int HEADER_JUNK = 32;
        private const int HEADER_EXTENDED_SIZE = 512;
        private const int SUPPORT_DATA_START = 17;
        private const int TEMPLATE_AREA_SIZE = 100000;
        private const int TEMPLATE_START = 529;

        /// <summary>
        /// The file path must contain a dot: both the index-file default here and the backup names
        /// in CompressFile cut the path at its last dot, and Substring throws when there is none.
        /// </summary>
        public NyxDataFile(NyxDatabaseFileConfig options)
        {
            config = options;

            templates = new Dictionary<string, RecordTemplate>();
            templateIDs = new Dictionary<short, string>();
            indexes = new Dictionary<string, AlternateIndex>();

            // For example, store.nyx gets store.index as its alternate index file.
            if (string.IsNullOrEmpty(options.AlternateIndexFile))
                options.AlternateIndexFile = options.FilePath.Substring(0, options.FilePath.LastIndexOf('.')) + ".index";

            //See if file exists and open or create appropriately.
            if (File.Exists(options.FilePath))
                OpenDatabase();
            else
                CreateDatabase();
        }
        private void CreateDatabase()
        {
            //Create a new database
            try
            {
                // The write stream opens first with FileMode.Create, truncating any file already
                // there; the read stream can then open the same path because each stream's
                // FileShare allows the other's access.
                writer = new FileStream(config.FilePath, FileMode.Create, FileAccess.Write, FileShare.Read); 
                reader = new FileStream(config.FilePath, FileMode.Open, FileAccess.Read, FileShare.Write);
            }
            catch (Exception)
            {
                // The underlying exception is dropped, and only this message reaches the caller.
                throw new Exception("File cannot be created or access is denied.  Check folder permissions and try again.");
            }
            CreateDescriptor();
            WriteFileID();
            // The key lives only in memory here; it is handed to SetLicenseData when a user slot
            // is filled.
            password = new byte[16];

            RandomNumberGenerator.Create().GetBytes(password); //Create random data for password

            // Slots are reset only in memory; SetupNewFile writes them to offsets 32–511.
            ZeroOutSupportData();

            lock(writer)
            {
                // Offset 520 is the dirty byte, and 0 means no compress is under way.
                writer.Seek(520, SeekOrigin.Begin);
                writer.WriteByte(0);
                isCorrupt = false;
            }
            // A new file has no templates or session stamp to read yet, so Open skips those steps.
            wasOpened = false;
        }
        private void OpenDatabase()
        {
            //Open existing database
            try
            {
                // FileMode.Open on both streams leaves the existing contents intact.
                reader = new FileStream(config.FilePath, FileMode.Open, FileAccess.Read, FileShare.Write);
                writer = new FileStream(config.FilePath, FileMode.Open, FileAccess.Write, FileShare.Read);
            }
            catch (Exception)
            {
                throw new Exception("File already in use or access is denied.");
            }

            ReadDescriptor();
            ReadFileID();
            ReadPasswordStorageData();
            lock(reader)
            {
                reader.Seek(520, SeekOrigin.Begin);
                // A value of 1 means a compress started and never reached its successful end, so
                // the dirty byte was left set.
                isCorrupt = reader.ReadByte() == 1;
            }

            // Swaps the two versions: the descriptor takes the running application's version and
            // is written back, while config.AppVersion now holds the version the file carried
            // before this open. For example, with the file at 3 and the app at 4, the file becomes
            // 4 and config reads 3.
            int temporaryValueFileVersion = Descriptor.AppFileVersion; //SWITCH
            Descriptor.AppFileVersion = config.AppVersion;
            config.AppVersion = temporaryValueFileVersion;

            WriteDescriptor();
            wasOpened = true;
        }

        public override bool WasOpened => wasOpened;
        public override bool IsCorrupt => isCorrupt;

        /// <summary>
        /// Writes the 16-byte descriptor at offset 0 at once, before the file ID and the other
        /// header fields are written.
        /// </summary>
        private void CreateDescriptor()
        {
            Descriptor = new NyxFileDescriptor()
            {
                AppFileVersion = config.AppVersion,
                AppTag = config.AppDescriptor,
                FileTag = NYX_FILE_TAG,
                FileVersion = FILE_VERSION
            };
            WriteDescriptor();
        }
        private void ReadDescriptor()
        {
            if (reader != null && reader.CanRead)
            {
                lock (reader)
                {
                    // The descriptor is a fixed 16-byte block at offset 0.
                    byte[] descriptorBytes = new byte[16];
                    reader.Seek(0, SeekOrigin.Begin);
                    reader.Read(descriptorBytes, 0, 16);

                    Descriptor = new NyxFileDescriptor();
                    Descriptor.Parse(descriptorBytes);
                }
            }
        }
        private void WriteDescriptor()
        {
            if (writer != null && writer.CanWrite)
            {
                lock (writer)
                {
                    writer.Seek(0, SeekOrigin.Begin);
                    writer.Write(Descriptor.CBArray(), 0, 16);
                }
            }
        }
        private void WriteFileID()
        {
            // Each new file gets a fresh GUID, stored as 16 bytes at offset 16, right after the
            // descriptor.
            FileID = Guid.NewGuid();
            writer.Seek(16, SeekOrigin.Begin);
            writer.Write(FileID.ToByteArray(), 0, 16);
        }
        private void ReadFileID()
        {
            reader.Seek(16, SeekOrigin.Begin);
            byte[] fileid = new byte[16];
            reader.Read(fileid, 0, 16);
            FileID = new Guid(fileid);
        }
        private void ZeroOutSupportData()
        {
            for (int i = 0; i < MAX_USERS; i++)
                usersInfo[i] = new NyxUserFileInfo();
        }
        private void ReadPasswordStorageData()
        {
            if (reader == null || !reader.CanRead)
            {
                ZeroOutSupportData();
                return;
            }
            lock (reader)
            {
                // Slots are 48 bytes each, placed back to back from offset 32.
                reader.Seek(HEADER_JUNK, SeekOrigin.Begin);
                for (int i = 0; i < MAX_USERS; i++)
                {
                    // A file that ends early stops the loop and leaves the remaining slots as they
                    // were, which on a fresh object is null.
                    if (reader.Position >= reader.Length)
                        return;
                    byte[] fileInfo = new byte[48];
                    reader.Read(fileInfo, 0, fileInfo.Length);
                    usersInfo[i] = new NyxUserFileInfo(fileInfo);
                }
            }
        }
        public void SavePasswordStorageData()
        {
            if (writer == null || !writer.CanWrite)
                return;
            lock (writer)
            {
                writer.Seek(HEADER_JUNK, SeekOrigin.Begin);
                for (int i = 0; i < MAX_USERS; i++)
                    writer.Write(usersInfo[i].FileContents, 0, 48);
            }
        }
        public void AddPasswordStorageData(int Slot, Guid UserID, string Password)
        {
            AddPasswordStorageData(Slot, UserID, NyxUserFileInfo.KeyFromString(Password));
        }
        /// <summary>
        /// Changes only the in-memory slot; SavePasswordStorageData must run before the change
        /// reaches the file. The slot pairs the user's key hash with the current file key, so
        /// password must already be set, either by creating the file or by a successful
        /// TryPassword.
        /// </summary>
        public void AddPasswordStorageData(int Slot, Guid UserID, byte[] PasswordHash)
        {
            usersInfo[Slot].UserID = UserID;
            usersInfo[Slot].SetLicenseData(PasswordHash, password);
        }
        public void HidePasswordStorageData(int Slot)
        {
            // Clears the slot in memory only; the blank slot reaches disk on the next
            // SavePasswordStorageData.
            usersInfo[Slot] = new NyxUserFileInfo();
        }

        /// <summary>
        /// Gives a user a slot in a file of the current format and makes that user the one the
        /// file is opened as.
        /// </summary>
        public void DeclareLatest(int Slot, Guid UserID, string Password)
        {
            AddPasswordStorageData(Slot, UserID, Password);
            this.UserID = UserID;
        }

        /// <summary>
        /// Writes the parts of a new file's header that stay in memory until then: the user slots
        /// and the (empty) template area.
        /// </summary>
        public void SetupNewFile()
        {
            SavePasswordStorageData();
            WriteTemplateFile();
        }

        //trys the user level and return true if the password provided is valid
        public override bool TryPassword(string Password)
        {
            // Slots are tried in order from 0 to 9, and the first that accepts the password wins,
            // setting UserID and swapping in the file key that slot yields. If no slot accepts it,
            // the key and UserID keep their values.
            foreach (NyxUserFileInfo info in usersInfo)
                if (info.GetLicenseData(Password, out byte[] passwordfield))
                {
                    UserID = info.UserID;
                    password = passwordfield;
                    return true;
                }
            return false;
        }

        /// <summary>
        /// Must follow the constructor and, for an existing file, a successful TryPassword. With no
        /// key it returns at once and leaves records null, so Read, Write and the other record
        /// calls cannot work.
        /// </summary>
        public override void Open()
        {
            //Don't do anything if one of the critical pieces isn't there.  Descriptor and FileID will still be retained though in the file
            if (password == null)
                return;

            // The record layer gets this object's two streams and the same template and index
            // dictionary objects.
            records = new NyxMultiRecordFile(reader, writer, RECORD_START)
            {
                templatesByName = templates,
                templateNamesById = templateIDs,
                indexesByName = indexes
            };
            records.SetKey(password);
            if (config.BeginReindex != null)
                records.RebuildStarted += config.BeginReindex;
            if (config.EndReindex != null)
                records.RebuildFinished += config.EndReindex;
            if (config.UpdateReindex != null)
                records.RebuildProgress += config.UpdateReindex;

            
            //This version has the ability to let the application know when the corruption happened
            long corruptionflag = 0;
            // The eight bytes at 512 hold the ticks written by the last Open or Close and are
            // passed to BeginEditing; a new file passes 0.
            if (wasOpened)
            {
                //load the template information
                ReadTemplates();

                lock(reader)
                {
                    reader.Seek(HEADER_EXTENDED_SIZE, SeekOrigin.Begin);
                    byte[] corruptiondate = new byte[8];
                    reader.Read(corruptiondate, 0, 8);
                    corruptionflag = BitConverter.ToInt64(corruptiondate, 0);
                }
            }

            try
            {
                records.BeginEditing(config.AlternateIndexFile, corruptionflag);
            }
            catch (Exception)
            {
                // A failing BeginEditing is retried once, after a compress run that does not pause
                // the index, since records has not started; a second failure propagates to the
                // caller.
                CompressFile(false); //If index file corrupt, recreate it during a compress run
                records.BeginEditing(config.AlternateIndexFile, corruptionflag);
            }

            // Removes templates left as _SYS_CHANGE by an interrupted conversion before the
            // session stamp is written.
            AssignCurrentStories();

            lock (writer)
            {
                if (writer.CanWrite)
                {
                    writer.Seek(HEADER_EXTENDED_SIZE, SeekOrigin.Begin);
                    // Stamps the open time at 512; Close later overwrites it with the close time.
                    writer.Write(BitConverter.GetBytes(DateTime.Now.Ticks), 0, 8);
                }
            }
        }
        public override void Close()
        {
            // Any exception during shutdown is swallowed, and the steps after it in this block are
            // skipped.
            try
            {
                // The same tick value goes to EndEditing and to offset 512, so the stamp in the
                // file matches what the record layer was given.
                long sessionswitch = DateTime.Now.Ticks;
                if (records != null)
                    records.EndEditing(sessionswitch, config.AlternateIndexFile);

                lock (writer)
                {
                    writer.Seek(HEADER_EXTENDED_SIZE, SeekOrigin.Begin);
                    writer.Write(BitConverter.GetBytes(sessionswitch), 0, 8);
                }

                reader.Close();
                writer.Close();
            }
            catch (Exception)
            {
            }
        }

        public override void AddTemplate(RecordTemplate t)
        {
            //This also updates the actual file
            if (Templates.ContainsKey(t.Name))
                throw new Exception("Record template with the name '" + t.Name + "' already exists in this data file.");

            // A new ID is one above the highest in use, or 1 when there are none; for example, IDs
            // 1, 2 and 5 give the new template 6.
            if (templateIDs.Keys.Count > 0)
                t.SetID((short)(templateIDs.Keys.Max() + 1));
            else
                t.SetID(1);

            templates.Add(t.Name, t);
            templateIDs.Add(t.ID, t.Name);
            // Each template gets its own AlternateIndex in the shared index file, opened with the
            // file key, so password must already be set.
            AlternateIndex index = new AlternateIndex(t, config.AlternateIndexFile, password, null);
            indexes.Add(t.Name, index);

            index.NewFile();
            
            // Rewrites the whole template area, including the new template.
            WriteTemplateFile();
        }

        /// <summary>
        /// CheckRecordTemplate adds unknown templates as a side effect and counts them as correct,
        /// so only templates whose stored layout differs are converted.
        /// </summary>
        public override void EnsureTemplates(List<RecordTemplate> ts)
        {
            //Make sure record template is correct
            bool correct = true;
            List<string> changed = new List<string>();
            foreach (RecordTemplate t in ts)
            {
                //If none match, then the file needs to be brought up to date
                bool existcorrect = CheckRecordTemplate(t);
                if (!existcorrect)
                    changed.Add(t.Name);
                correct &= existcorrect;
            }
            if (correct)
                return;

            config.BeginReindex?.Invoke();

            config.UpdateReindex?.Invoke(0, 100, "Revising file format to support new features.");

            foreach (string name in changed)
            {
                RecordTemplate t = ts.Single(x => x.Name == name);
                // The old template object is renamed in place and kept under the holding name with
                // its original ID and index, so its records stay readable while they are copied.
                string holdingname = name + "_SYS_CHANGE";
                RecordTemplate copy = Templates[name];
                copy.Name = holdingname;
                copy.IsTemporary = true;
                if (!Templates.ContainsKey(holdingname))
                {
                    Templates.Add(holdingname, copy);
                    Indexes.Add(holdingname, Indexes[name]);
                    // templateIDs now maps the old ID to the holding name, so stored records with
                    // that ID resolve to the old layout.
                    templateIDs[copy.ID] = holdingname;
                }
                else
                {
                    Templates[holdingname].IsTemporary = true;
                }

                // Removing the original name frees it for AddTemplate, which gives the new layout
                // a fresh ID and a new index.
                Templates.Remove(name);
                Indexes.Remove(name);

                AddTemplate(t);
                // After the copy, CompressFile treats records of temporary templates as blank,
                // drops them, and then removes the holding templates.
                UpdateTemplateDataFormat(holdingname, name);
            }
            

            CompressFile(true);

            config.EndReindex?.Invoke();
        }

        public void CompressFile()
        {
            config.BeginReindex?.Invoke();
            CompressFile(true);
            config.EndReindex?.Invoke();
        }

        /// <summary>
        /// With saveConfig true, the record layer is paused, index positions are updated for moved
        /// records, and everything resumes afterwards. With false, as used from Open before records
        /// has started, the method only moves bytes.
        /// </summary>
        private void CompressFile(bool saveConfig = true)
        {
            //Lock the file.
            if (saveConfig)
                PauseIndex();

            int loopcheck = 0;
            lock (reader)
            {
                lock (writer)
                {
                    //First create a backup that's not going to get overwritten.
                    int backup = 1;
                    // Backup names run data.nyx to data_backup.nyx, then data_backup2.nyx,
                    // data_backup3.nyx and so on, taking the first name not already on disk.
                    string ext = config.FilePath.Substring(config.FilePath.LastIndexOf('.') + 1);
                    string backupfile = config.FilePath.Substring(0, config.FilePath.LastIndexOf('.')) + "_backup." + ext;
                    while (File.Exists(backupfile))
                    {
                        backup++;
                        backupfile = config.FilePath.Substring(0, config.FilePath.LastIndexOf('.')) + "_backup" + backup + "." + ext;
                    }

                    config.UpdateReindex?.Invoke(0, 100, "Creating backup.");
                    // The whole file is copied in 1024-byte blocks before any record is moved.
                    using (FileStream backupWriter = File.Create(backupfile))
                    {
                        reader.Seek(0, SeekOrigin.Begin);
                        int len = 0;
                        byte[] backupblock = new byte[1024];
                        len = reader.Read(backupblock, 0, backupblock.Length);
                        while (len > 0)
                        {
                            backupWriter.Write(backupblock, 0, len);
                            len = reader.Read(backupblock, 0, backupblock.Length);
                        }
                    }
                    //Once done, set a dirty bit.  Dirty bit should be reset when Compress is done running.
                    writer.Seek(520, SeekOrigin.Begin);
                    // Set before any record moves and cleared only when the run ends in success,
                    // so an interrupted run shows up as IsCorrupt on the next open and its backup
                    // stays.
                    writer.WriteByte(1); //Set dirty bit first


                    // Both heads start at the first record; blank records advance only the read
                    // head, so later records slide down over the space they held.
                    MovePointer move = new MovePointer()
                    {
                        ReadSpot = RECORD_START,
                        WriteSpot = RECORD_START
                    };

                    byte[] bytes = new byte[HEADER_JUNK];
                    bool areGaps = false;

                    while (move.ReadSpot < reader.Length && !move.ShouldGiveUp)
                    {

                        //Let the front end know where we are in the process, but no more than every 2000 entries
                        if (loopcheck++ == 0)
                            config.UpdateReindex?.Invoke(move.ReadSpot, reader.Length, "Compressing Data File - Do not stop the application until this process completes. (" +
                            move.ReadSpot.ToString() + " -> " + move.WriteSpot.ToString() + ")" + (areGaps ? " gaps" : ""));

                        if (loopcheck > 2000 || (areGaps && loopcheck > 100))
                            loopcheck = 0;

                        if (!reader.CanRead)
                            return;

                        reader.Seek(move.ReadSpot, SeekOrigin.Begin);

                        RecordTemplate LookupTemplate;

                        //Read the record
                        byte[] mainbytes = records.ReadRecord(out LookupTemplate);

                        //Check to see if it is eof
                        if (mainbytes == null)
                        {
                            // Nothing readable starts here, so the read head steps one byte
                            // forward to look for the next record start.
                            move.UnsuccessfulMove();
                            areGaps = true;
                        }
                        else
                        {
                            byte[] data;
                            // A record counts as blank when its third byte is 1 or its template is
                            // temporary; blank records are not copied and do not move the write
                            // head.
                            bool isblank = mainbytes[2] == 1 || LookupTemplate.IsTemporary;
                            int recordLength = NyxFile.DataEndByte(LookupTemplate.Length);
                            //This should work because it wouldn't be able to find an index enty if it was blank
                            if (!isblank && move.WriteSpot != move.ReadSpot)
                            {
                                bytes = new byte[recordLength];
                                //Read whole record and save bytes for move over
                                reader.Seek(move.ReadSpot, SeekOrigin.Begin);
                                reader.Read(bytes, 0, recordLength);

                                // The encrypted bytes are copied unchanged; decrypting serves only
                                // to find the key field for the index update.
                                writer.Seek(move.WriteSpot, SeekOrigin.Begin);
                                writer.Write(bytes, 0, recordLength);

                                data = records.Decrypt(bytes);

                                NyxRecord rec = LookupTemplate.ReadRow(data);
                                if (rec != null)
                                {
                                    Guid uid = (Guid)rec[LookupTemplate.KeyField];
                                    // With saveConfig, the record's index entry is pointed at its
                                    // new offset. If that fails, the move counts as unsuccessful
                                    // and the write head stays put, so the next record written
                                    // there overwrites these bytes.
                                    if (saveConfig && !Indexes[LookupTemplate.Name].Update(uid, move.WriteSpot))
                                        move.UnsuccessfulMove();
                                    else
                                        move.SuccessfulMove(recordLength, isblank);
                                }
                                else
                                    move.UnsuccessfulMove();
                            }
                            else
                                move.SuccessfulMove(recordLength, isblank);
                            //If not moved, consider successful move so increment
                        }
                    }

                    //Update Indexes and file lengths
                    Indexes.Values.ToList().ForEach(x => x.Write());

                    // Truncating to the write head drops the space freed by blank records; after
                    // giving up, the file length is left as it was.
                    if (!move.ShouldGiveUp)
                        writer.SetLength(move.WriteSpot);

                    // Success is judged only by the last step. If the scan ended on a readable
                    // record, the dirty byte is cleared and the backup deleted; otherwise both
                    // remain.
                    if (move.ConsideredSuccess)
                    {
                        writer.Seek(520, SeekOrigin.Begin);
                        writer.WriteByte(0); //complete, so set the dirty bit back to 0
                        if (File.Exists(backupfile))
                        {
                            try
                            {
                                File.Delete(backupfile);
                            }
                            catch { }
                        }
                    }
                }
            }
            if (saveConfig)
                ResumeIndex(); //Open it back up.
            // Temporary templates are removed from all three maps and their indexes are closed;
            // the template area is then rewritten without them.
            foreach (var name in Templates.Keys.ToList())
            {
                var template = Templates[name];
                if (template.IsTemporary)
                {
                    Templates.Remove(name);
                    templateIDs.Remove(template.ID);
                    Indexes[name].CloseIndex();
                    Indexes.Remove(name);
                }
            }
            WriteTemplateFile();
        }

        /// <summary>
        /// Asks records for its read lock and then its write lock, blocking on each semaphore in
        /// turn; copyFile keeps the same read-then-write order.
        /// </summary>
        private void PauseIndex()
        {
            NyxMultiRecordFile.LockSoon lockSoon = new NyxMultiRecordFile.LockSoon()
            {
                releaser = readlock,
                ctoken = null
            };
            records.GetReadLock(lockSoon);
            readlock.WaitOne();
            NyxMultiRecordFile.WriteLockSoon wlockSoon = new NyxMultiRecordFile.WriteLockSoon()
            {
                releaser = writelock,
                ctoken = null,
                userid = Guid.Empty,
                callback = null
            };
            records.GetWriteLock(wlockSoon);
            writelock.WaitOne();
        }
        /// <summary>
        /// The compress may have shortened the file, so the record layer's write position is reset
        /// to the new end. A failure there is ignored, and both locks are still released.
        /// </summary>
        private void ResumeIndex()
        {
            if (records != null)
                try
                {
                    records.SetWritePosition(writer.Length);
                }
                catch
                {

                }
            writelock.Release();
            readlock.Release();
        }

        /// <summary>
        /// Runs during Open. When templates named _SYS_CHANGE remain from an unfinished conversion,
        /// all their records are deleted and the templates marked temporary; the public
        /// CompressFile then removes them, raising the begin and end reindex events.
        /// </summary>
        private void AssignCurrentStories()
        {
            if (!reader.CanRead || !writer.CanWrite)
                return;
            //Any temporary record needs to be removed.
            if (!Templates.Keys.Any(x => x.EndsWith("_SYS_CHANGE")))
                return;
            foreach (string name in Templates.Keys.Where(x => x.EndsWith("_SYS_CHANGE")))
            {
                foreach (var d in ReadAll(name))
                    Delete(d);
                Templates[name].IsTemporary = true;
            }

            CompressFile();
        }

        /// <summary>
        /// Maps a target field type to the source types whose values can be copied into it during a
        /// format change. Int32 and Int64 convert both ways, and Key, Guid and ForeignKey all
        /// convert among themselves; every other type accepts only itself.
        /// </summary>
        private Dictionary<FieldTypes, List<FieldTypes>> ConvertibleTypes
        {
            get
            {
                if (ctypes == null)
                {
                    ctypes = new Dictionary<FieldTypes, List<FieldTypes>>();
                    ctypes.Add(FieldTypes.Binary, new List<FieldTypes> { FieldTypes.Binary });
                    ctypes.Add(FieldTypes.Byte, new List<FieldTypes> { FieldTypes.Byte });
                    ctypes.Add(FieldTypes.DateTime, new List<FieldTypes> { FieldTypes.DateTime });
                    ctypes.Add(FieldTypes.Double, new List<FieldTypes> { FieldTypes.Double });
                    ctypes.Add(FieldTypes.Int64, new List<FieldTypes> { FieldTypes.Int64, FieldTypes.Int32 });
                    ctypes.Add(FieldTypes.Int32, new List<FieldTypes> { FieldTypes.Int32, FieldTypes.Int64 });
                    ctypes.Add(FieldTypes.ForeignKey, new List<FieldTypes> { FieldTypes.Key, FieldTypes.Guid, FieldTypes.ForeignKey });
                    ctypes.Add(FieldTypes.Key, new List<FieldTypes> { FieldTypes.Key, FieldTypes.Guid, FieldTypes.ForeignKey });
                    ctypes.Add(FieldTypes.Boolean, new List<FieldTypes> { FieldTypes.Boolean });
                    ctypes.Add(FieldTypes.Text, new List<FieldTypes> { FieldTypes.Text });
                    ctypes.Add(FieldTypes.Unicode, new List<FieldTypes> { FieldTypes.Unicode });
                    ctypes.Add(FieldTypes.Guid, new List<FieldTypes> { FieldTypes.Key, FieldTypes.Guid, FieldTypes.ForeignKey });
                    ctypes.Add(FieldTypes.Int16, new List<FieldTypes> { FieldTypes.Int16 });
                    ctypes.Add(FieldTypes.Decimal, new List<FieldTypes> { FieldTypes.Decimal });
                }
                return ctypes;
            }
        }

        /// <summary>
        /// Copies every record of src into the layout of dest, field by field.
        /// </summary>
        private void UpdateTemplateDataFormat(string src, String dest)
        {
            RecordTemplate sourcedef = Templates[src];
            RecordTemplate updateTemplate = Templates[dest];
            // For each dest field, this holds the position of the first src field with the same
            // label and a convertible type, or -1. For example, dest [Id, Name, Age] against src
            // [Name, Id] maps to [1, 0, -1], so Age keeps its default in each new record.
            int[] convertIndexes = new int[updateTemplate.FieldCount]; //Current template field index
            for (int i = 0; i < updateTemplate.FieldCount; i++)
            {
                //by name and by type
                bool found = false;
                for (int j = 0; j < sourcedef.FieldCount; j++)
                    if (
                        updateTemplate.FieldLabel(i) == sourcedef.FieldLabel(j)       //Name
                        && ConvertibleTypes[updateTemplate.FieldType(i)].Contains(sourcedef.FieldType(j))      //Type
                        )
                    {
                        convertIndexes[i] = j;
                        found = true;
                        break;
                    }
                if (!found)
                    convertIndexes[i] = -1;
            }

            // Record IDs come from the src index, so only the records it lists are converted.
            Guid[] ids = Indexes[src].GetAllRecords();
            DateTime lastProgress = DateTime.Now;
            for (int i = 0; i < ids.LongLength; i++)
            {
                // Progress is checked every 100 records and reported at most about once a second.
                if (i % 100 == 0)
                    if (DateTime.Now.Subtract(lastProgress).TotalSeconds > 1.0)
                    {
                        config.UpdateReindex?.Invoke(i, ids.Length, "Revising file format to support new features - Upgrading " + dest + " records. (" + i.ToString() + " of " + ids.LongLength.ToString() + ")");
                        lastProgress = DateTime.Now;
                    }
                Guid id = ids[i];

                NyxRecord currec = Read(id,src);

                NyxRecord newrec = new NyxRecord(updateTemplate);
                for (int x = 0; x < updateTemplate.FieldCount; x++)
                    if (convertIndexes[x] >= 0)
                        newrec[x] = currec[convertIndexes[x]];
                // Each converted record is written through the record layer as a dest record.
                Write(newrec);
            }
        }

        //Determine, based on all the attributes of the template, if they are the same.
        private bool CheckRecordTemplate(RecordTemplate t)
        {
            // A template not yet in the file is added and reported as matching, so it triggers no
            // conversion.
            if (!templates.ContainsKey(t.Name))
            {
                AddTemplate(t);
                return true;
            }

            RecordTemplate serverT = templates[t.Name];
            // Fields are compared by position, so the same fields in a different order count as a
            // change; key-like types match each other through FieldTypeEquals.
            bool success = serverT.FieldCount == t.FieldCount;

            // Check fields.
            if (success)
            {
                for (int i = 0; i < serverT.FieldCount; ++i)
                {
                    success = success && serverT.FieldLabel(i) == t.FieldLabel(i);
                    success = success && serverT.ArraySize(i) == t.ArraySize(i);
                    success = success && serverT.FieldLength(i) == t.FieldLength(i);
                    success = success && FieldTypeEquals(serverT.FieldType(i), t.FieldType(i));

                    if (!success) break;
                }
            }

            return success;
        }
        /// <summary>
        /// Key, ForeignKey and Guid are treated as one type, and every other listed type must match
        /// exactly; a type not listed compares unequal even to itself.
        /// </summary>
        private bool FieldTypeEquals(FieldTypes a, FieldTypes b)
        {
            switch (a)
            {
                case FieldTypes.Int32:
                case FieldTypes.Int64:
                case FieldTypes.Byte:
                case FieldTypes.Double:
                case FieldTypes.DateTime:
                case FieldTypes.Text:
                case FieldTypes.Binary:
                case FieldTypes.Unicode:
                case FieldTypes.Boolean:
                case FieldTypes.Int16:
                case FieldTypes.Decimal:
                    return a == b;

                case FieldTypes.Key:
                case FieldTypes.ForeignKey:
                case FieldTypes.Guid:
                    return b == FieldTypes.Guid || b == FieldTypes.ForeignKey || b == FieldTypes.Key;
            }

            return false;
        }

        public override RecordTemplate TemplateFromID(short id)
        {
            // An unknown ID throws KeyNotFoundException.
            return templates[templateIDs[id]];
        }

        /// <summary>
        /// An application block stored encrypted at 100529, with its encrypted length as a 32-bit
        /// integer at 521. Both getter and setter use the record layer's cipher, so Open must have
        /// run.
        /// </summary>
        public override byte[] HeaderData
        {
            get
            {
                if (records == null || reader == null || !reader.CanRead)
                    return null;
                lock (reader)
                {
                    reader.Seek(521, SeekOrigin.Begin);
                    byte[] lBytes = new byte[4];
                    reader.Read(lBytes, 0, 4);
                    int len = BitConverter.ToInt32(lBytes, 0);
                    // A length below 1, or one that runs past the end of the file, reads as no
                    // header data, so a header that was never written gives null.
                    if (len < 1 || len > reader.Length - HEADER_DATA_START)
                        return null;
                    reader.Seek(HEADER_DATA_START, SeekOrigin.Begin);
                    byte[] hData = new byte[len];
                    reader.Read(hData, 0, len);
                    return records.Decrypt(hData);
                }
            }
            set
            {
                if (writer == null || !writer.CanWrite)
                    return;
                lock (writer)
                {
                    byte[] hData = value ?? new byte[0];
                    byte[] encoded = records.Encrypt(hData);
                    // The limit applies to the encrypted size, which can exceed the length of
                    // value; anything longer would run into the record area at RECORD_START.
                    if (encoded.Length > config.HeaderLength)
                        throw new ArgumentException("Header data is larger than the configured header length.");
                    writer.Seek(521, SeekOrigin.Begin);
                    writer.Write(BitConverter.GetBytes(encoded.Length), 0, 4);
                    writer.Seek(HEADER_DATA_START, SeekOrigin.Begin);
                    writer.Write(encoded, 0, encoded.Length);
                    // Flushed at once, so the getter, which reads through the other stream, sees it.
                    writer.Flush();
                }
            }
        }
        public override bool IsLatest => true;
        /// <summary>
        /// A bare name such as copy.nyx lands beside the data file; a name with a path keeps its
        /// folder, which is created when missing.
        /// </summary>
        public override bool copyFile(string FileName)
        {
            // A bare file name is placed in the same folder as the data file.
            if (Path.GetFileName(FileName) == FileName)
                FileName = Path.Combine(Path.GetDirectoryName(config.FilePath), FileName);
            //If the directory don't exist, create it
            string dir = Path.GetDirectoryName(FileName);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            //Make sure that FileName doesn't exist here.
            FileStream copy = null;
            // FileMode.Create overwrites an existing file; if the file cannot be opened, the
            // method returns false before taking any lock.
            try { copy = new FileStream(FileName, FileMode.Create); } catch { }
            if (copy == null)
                return false;

            //Hold up both read and write until the operation is performed.
            Semaphore readlock = new Semaphore(0, 1);
            // These semaphores are locals, separate from the fields, so a copy does not share a
            // count with PauseIndex.
            NyxMultiRecordFile.LockSoon lockSoon = new NyxMultiRecordFile.LockSoon()
            {
                ctoken = null,
                releaser = readlock
            };
            records.GetReadLock(lockSoon);
            readlock.WaitOne();

            Semaphore writelock = new Semaphore(0, 1);
            NyxMultiRecordFile.WriteLockSoon wlockSoon = new NyxMultiRecordFile.WriteLockSoon()
            {
                ctoken = null,
                releaser = writelock,
                userid = Guid.Empty,
                callback = null
            };
            records.GetWriteLock(wlockSoon);
            writelock.WaitOne();

            bool success = true;

            // The whole file is copied in 10000-byte blocks while both locks are held. A read or
            // write exception ends the copy and makes the result false, but the locks are still
            // released.
            reader.Seek(0, SeekOrigin.Begin);
            try
            {
                byte[] bytes = new byte[10000];
                int len = 1;
                while (len > 0)
                {
                    len = reader.Read(bytes, 0, bytes.Length);
                    copy.Write(bytes, 0, len);
                }
            }
            catch { success = false; }

            try
            {
                copy.Close();
                copy.Dispose();
            }
            catch { success = false; }

            writelock.Release();
            readlock.Release();
            return success;
        }

        /// <summary>
        /// Reads a template from file
        /// </summary>
        private void ReadTemplates()
        {
            // Template area layout at 529: a 32-bit count, then for each template a 32-bit length
            // followed by that many encrypted schema bytes.
            lock (reader)
            {
                reader.Seek(TEMPLATE_START, SeekOrigin.Begin);
                byte[] intbytes = new byte[4];
                reader.Read(intbytes, 0, 4);
                int count = BitConverter.ToInt32(intbytes, 0);

                for (int i = 0; i < count; i++)
                {
                    // A short read, or a length that would run past the end of the file, stops
                    // loading; templates read so far are kept.
                    if (reader.Read(intbytes, 0, 4) < 4)
                        break;
                    int templatelen = BitConverter.ToInt32(intbytes, 0);
                    if (templatelen < 0 || templatelen > reader.Length - reader.Position)
                        break;
                    byte[] template = new byte[templatelen];
                    reader.Read(template, 0, templatelen);
                    RecordTemplate loading = new RecordTemplate(records.Decrypt(template), 0);
                    // Templates with no fields or zero length are skipped; a duplicate name or ID
                    // makes Add throw.
                    if (loading != null && loading.FieldCount >= 1 && loading.Length >= 1)
                    {
                        templates.Add(loading.Name, loading);
                        templateIDs.Add(loading.ID, loading.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a template to file.  Assumes that locks are in place if they are required, in the
        /// case of a creation.
        /// </summary>
        private void WriteTemplateFile()
        {
            // Writes the layout ReadTemplates expects; bytes left over from a longer earlier area
            // stay on disk but lie past the count. Encrypting needs records, so once any template
            // exists this must run after Open.
            if (writer.CanWrite)
            {
                lock (writer)
                {
                    writer.Seek(TEMPLATE_START, SeekOrigin.Begin);
                    writer.Write(BitConverter.GetBytes(Templates.Count), 0, 4);
                    foreach (string name in Templates.Keys)
                    {
                        byte[] templatebytes = Templates[name].GetSchemaBytes();
                        templatebytes = records.Encrypt(templatebytes);
                        writer.Write(BitConverter.GetBytes(templatebytes.Length), 0, 4);
                        writer.Write(templatebytes, 0, templatebytes.Length);
                    }
                }
            }
        }

        /// <summary>
        /// An unknown table name throws KeyNotFoundException.
        /// </summary>
        public override long Count(string table)
        {
            return indexes[table].Count;
        }

        /// <summary>
        /// This and the record calls below pass straight to the record layer and need Open to have
        /// set records.
        /// </summary>
        public override void Delete(NyxRecord data)
        {
            records.Delete(data);
        }

        /// <summary>
        /// Read
        /// </summary>
        /// <param name="requests">Multiple address IDs</param>
        /// <returns>List of records sorted in order of keys.</returns>
        public override List<NyxRecord> Read(Guid[] requests, string TableName)
        {
            return records.Read(requests, TableName);
        }

        /// <summary>
        /// Returns the NyxRecord for the given Guid.
        /// </summary>
        /// <returns>NyxRecord or null if GUID not found in database</returns>
        public override NyxRecord Read(Guid request, string TableName)
        {
            return records.Read(request, TableName);
        }

        public override List<NyxRecord> ReadAll(string TableName)
        {
            return records.ReadAll(TableName);
        }

        public override void Write(NyxRecord data)
        {
            records.Write(data);
        }

        /// <summary>
        /// Clears the dirty byte on disk so the next open does not report corruption; IsCorrupt for
        /// this instance keeps its value.
        /// </summary>
        public override void IgnoreCorrupt()
        {
            lock (writer)
            {
                writer.Seek(520, SeekOrigin.Begin);
                writer.WriteByte(0);
            }
        }

        /// <summary>
        /// Tracks the read and write heads of a compress run. A successful read advances the read
        /// head by the record length, and the write head too unless the record is blank; failed
        /// reads move the read head forward one byte at a time.
        /// </summary>
        private class MovePointer
        {
            private const long moveinterval = 1;

            public long ReadSpot
            {
                get => readspot;
                set => readspot = value;
            }
            public long WriteSpot
            {
                get => writespot;
                set => writespot = value;
            }
            public bool ShouldGiveUp
            {
                get => givingup;
                set => givingup = value;
            }
            public bool ConsideredSuccess
            {
                get => consideredsuccess;
                set => consideredsuccess = value;
            }
            /// <summary>
            /// beginmove marks where the last readable record started and is the base for the
            /// give-up distance in UnsuccessfulMove.
            /// </summary>
            public void SuccessfulMove(long amounttomove, bool iscurrentwriteposition)
            {
                successivemovecount++;
                ConsideredSuccess = true;
                ShouldGiveUp = false;
                if (successivemovecount >= moveinterval)
                    canstartcounting = true;

                beginmove = ReadSpot;
                ReadSpot += amounttomove;
                if (!iscurrentwriteposition)
                    WriteSpot += amounttomove;
            }
            /// <summary>
            /// On the first failure after a success, the current heads are saved. Each failure
            /// moves the read head one byte and clears ConsideredSuccess. The run gives up once the
            /// read head is more than 500 × 10000 = 5,000,000 bytes past the start of the last
            /// readable record; for example, a record at 200000 followed by garbage stops at read
            /// head 5200001.
            /// </summary>
            public void UnsuccessfulMove()
            {
                if (canstartcounting)
                {
                    lastwrite = WriteSpot;
                    lastread = ReadSpot;
                }
                //else - must not have left the point where ConsideredSuccess = true.  do nothing
                else
                    if (ConsideredSuccess)
                {
                    WriteSpot = lastwrite;
                    ReadSpot = lastread;
                }

                canstartcounting = false; //So you know to start counting
                ConsideredSuccess = false;
                successivemovecount = 0;
                lastread = ReadSpot = ReadSpot + 1;//increment the read head by one byte and try again
                if (ReadSpot - beginmove > 500 * 10000)
                    ShouldGiveUp = true;
            }

            /// <summary>
            /// These starting values make the first failure behave like one that follows a success.
            /// </summary>
            bool consideredsuccess = true;
            long successivemovecount = moveinterval;
            bool canstartcounting = true;
            long readspot;
            long writespot;
            bool givingup;
            long beginmove;
            long lastwrite;
            long lastread;
        }
    }
}
