/*
 * Picks, builds and rewrites record database files. AbstractFromFile reads the 16-byte common
 * header through WTEF_Header and returns the concrete format class for it. ReIndex copies every
 * template and indexed record from an open file into a fresh WTEF_v1_0 file under a new password
 * and user ID, then swaps the new files into the old paths. ExportOptimized dumps each template's
 * records to CSV files. The per-file config is the state the static helpers read and rebuild.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MineDex
{
    public abstract class DBFile : IRecordAccess
    {
        /// <summary>
        /// Compared against the FileTag parsed from bytes 0-3 of a file's common header;
        /// WTEF_Header.CBArray writes at most four ASCII bytes of a tag there.
        /// </summary>
        public const string Head = "WTEF";
        /// <summary>
        /// The tag a new file gets in its common header; AbstractFromFile reads files tagged so
        /// with the current format.
        /// </summary>
        public const string NYX_FILE_TAG = Head;

        public abstract bool TryPassword(string TestPassword);
        public abstract void Open();
        public abstract void Close();
        public abstract bool WasOpened { get; }
        public Guid FileID { get; set; } = Guid.Empty;
        public Guid UserID { get; set; } = Guid.Empty;
        public DatabaseConfig config { get; set; }
        public abstract bool IsCorrupt { get; }
        public abstract void IgnoreCorrupt();
        public abstract byte[] HeaderData { get; set; }
        public abstract bool IsLatest { get; }
        public abstract Dictionary<string, TableIndex> Indexes { get; }
        public abstract Dictionary<string, Template> Templates { get; }
        public abstract void AddTemplate(Template Temp);
        public abstract void EnsureTemplates(List<Template> Templates);
        public abstract long Count(string TemplateName);
        public abstract void Delete(Record Rec);
        public abstract List<Record> Read(Guid[] Identities, string TemplateName);
        public abstract Record Read(Guid Identity, string TemplateName);
        public abstract List<Record> ReadAll(string TemplateName);
        public abstract Template TemplateFromID(short ID);
        public abstract void Write(Record Rec);
        public abstract bool copyFile(string NewFile);

        /// <summary>
        /// The outcomes run in order: a missing file yields a new WTEF_v1_0; a file that cannot be
        /// opened, or is shorter than 16 bytes, yields null; a file whose tag differs from Head
        /// yields WTEF_v0_9Nyxly; version 1 yields WTEF_v1_0; any other version yields
        /// WTEF_v0_9Nyxly. Callers must handle the null case.
        /// </summary>
        public static DBFile AbstractFromFile(DatabaseConfig Config)
        {
            if (!File.Exists(Config.FilePath))
            {
                return new WTEF_v1_0(Config); // Reference Latest Version (1)
            }

            // Everything should have a common header as of version 1.
            byte[] commonData = null;
            // Any exception while opening or reading is swallowed, so commonData stays null and
            // the method returns null.
            try
            {
                using (FileStream iNFile = File.OpenRead(Config.FilePath))
                {
                    if (iNFile.Length >= 16)
                    {
                        commonData = new byte[16];
                        iNFile.Seek(0, SeekOrigin.Begin);
                        iNFile.Read(commonData, 0, 16);
                    }
                }
            }
            catch
            {
            }
            if (commonData == null)
            {
                return null;
            }

            WTEF_Header commonHeader = new WTEF_Header();
            commonHeader.Parse(commonData);
            if (commonHeader.FileTag != Head)
            {
                return new WTEF_v0_9Nyxly(Config);
            }
            if (commonHeader.FileVersion == 1)
            {
                return new WTEF_v1_0(Config);
            }
            return new WTEF_v0_9Nyxly(Config);
        }

        /// <summary>
        /// Returns the config to reopen the rebuilt file with, or null if any indexed record cannot
        /// be read. In the null case the new file is closed and nothing is deleted or moved.
        /// </summary>
        public static DatabaseConfig ReIndex(DBFile CurrentFile, string NewPassword, Guid NewUserID)
        {
            // Copies every setting except FilePath and AlternateIndexFile. Those two are set
            // later, first to the temporary name and then back to the original paths.
            DatabaseConfig newConfig = new DatabaseConfig()
            {
                AppDescriptor = CurrentFile.config.AppDescriptor,
                AppVersion = CurrentFile.config.AppVersion,
                BeginReindex = CurrentFile.config.BeginReindex,
                EndReindex = CurrentFile.config.EndReindex,
                HeaderLength = CurrentFile.config.HeaderLength,
                Logging = CurrentFile.config.Logging,
                StartOfData = CurrentFile.config.StartOfData,
                UpdateReindex = CurrentFile.config.UpdateReindex
            };

            newConfig.BeginReindex?.Invoke();
            newConfig.UpdateReindex?.Invoke(0, 100, "Preparing New File");

            string newFilePath = CurrentFile.config.FilePath;
            // Inserts a numbered suffix before the extension, e.g. "db.wtef" becomes
            // "db_new{0:0}.wtef" and then "db_new1.wtef". A path with no '.' makes LastIndexOf
            // return -1, and Substring then throws.
            newFilePath = newFilePath.Substring(0, newFilePath.LastIndexOf('.')) + "_new{0:0}" + newFilePath.Substring(newFilePath.LastIndexOf('.'));

            int filenumber = 1;
            // Takes the first number whose file does not already exist, e.g. "db_new2.wtef" when
            // "db_new1.wtef" is present.
            while (File.Exists(string.Format(newFilePath, filenumber)))
            {
                filenumber++;
            }
            newConfig.FilePath = string.Format(newFilePath, filenumber);
            WTEF_v1_0 newFile = new WTEF_v1_0(newConfig);
            // The new file gets its user ID and password, is set up, and is opened in this order
            // before any header, template or record is written to it.
            newFile.DeclareLatest(0, NewUserID, NewPassword);
            newFile.SetupNewFile();
            newFile.Open();

            newFile.HeaderData = CurrentFile.HeaderData;
            
            newConfig.BeginReindex?.Invoke();
            List<string> tablenames = CurrentFile.Templates.Keys.ToList();
            for (int count = 0; count < tablenames.Count; count++)
            {
                string tablename = tablenames[count];
                newFile.AddTemplate(CurrentFile.Templates[tablename]);

                Guid[] records = CurrentFile.Indexes[tablename].GetDictionaryKeys();
                // Progress uses tablenames.Count + 1 steps, the last one being the finalizing call
                // below. For example, three tables report 0/4, 1/4 and 2/4, then 3/4.
                newConfig.UpdateReindex?.Invoke(count, tablenames.Count + 1, $"Copying {records.Length} {tablename} Records");
                foreach (Guid id in records)
                {
                    Record currentRec = CurrentFile.Read(id, tablename);
                    if (currentRec == null) // The original record could not be read, abort
                    {
                        newFile.Close();
                        return null;
                    }
                    newFile.Write(currentRec);
                }
            }
            newConfig.UpdateReindex?.Invoke(tablenames.Count, tablenames.Count + 1, "Finalizing Upgrade");
            // Both files are closed before their paths are deleted and moved.
            CurrentFile.Close();
            
            // Everything was able to be read
            // Overwrite the files
            newFile.Close();
            // Removes the original data and alternate index files, then renames the new pair into
            // their places. The returned config therefore points at the original paths.
            File.Delete(CurrentFile.config.FilePath);
            File.Delete(CurrentFile.config.AlternateIndexFile);
            File.Move(newFile.config.FilePath, CurrentFile.config.FilePath);
            File.Move(newFile.config.AlternateIndexFile, CurrentFile.config.AlternateIndexFile);

            newConfig.FilePath = CurrentFile.config.FilePath;
            newConfig.AlternateIndexFile = CurrentFile.config.AlternateIndexFile;

            newConfig.EndReindex?.Invoke();
            return newConfig;
        }

        /// <summary>
        /// Rounds NumberOfColumns + 1 up to a multiple of 16: 0 gives 16, 15 gives 16, 16 gives 32.
        /// </summary>
        public static int DataEndByte(int NumberOfColumns)
        {
            // n= ceil(bytes/align)*align;
            // 16 byte alignment of the file will be used.
            return (int)(Math.Ceiling((double)(NumberOfColumns + 1) / 16) * 16);
        }

        /// <summary>
        /// The length of a stored row of the given length once encrypted (see DataEndByte).
        /// </summary>
        public static int PaddedLength(int length) => DataEndByte(length);

        /// <summary>
        /// Writes one CSV per template, named after its key, and overwrites any existing file. Each
        /// file has a row of field names, then one row per record from ReadAll. Every value is
        /// quoted, with embedded quotes escaped by a backslash. A directory that does not exist
        /// ends the method silently.
        /// </summary>
        public void ExportOptimized(string TargetDir)
        {
            // Trailing slashes or backslashes are trimmed before the existence check and
            // Path.Combine.
            TargetDir = TargetDir.TrimEnd('\\', '/');
            if (!Directory.Exists(TargetDir))
            {
                return;
            }
            foreach (string filename in Templates.Keys)
            {
                Template CurrentTemplate = Templates[filename];
                using (FileStream fs = File.Create(Path.Combine(TargetDir, filename + ".csv")))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        // Suppresses the comma before the first field, so a row has FieldCount - 1
                        // separators.
                        bool first = true;
                        for (int fieldCount = 0; fieldCount < CurrentTemplate.FieldCount; fieldCount++)
                        {
                            if (!first)
                            {
                                sw.Write(",");
                            }
                            else
                            {
                                first = false;
                            }
                            sw.Write("\"" + CurrentTemplate.GetFieldName(fieldCount).Replace("\"", "\\\"") + "\"");
                        }
                        sw.WriteLine();
                        foreach (Record rec in ReadAll(filename))
                        {
                            first = true;
                            for (int fieldCount = 0; fieldCount < CurrentTemplate.FieldCount; fieldCount++)
                            {
                                if (!first)
                                {
                                    sw.Write(",");
                                }
                                else
                                {
                                    first = false;
                                }
                                sw.Write("\"" + CurrentTemplate.GetFieldString(rec, fieldCount).Replace("\"", "\\\"") + "\"");
                            }
                            sw.WriteLine();
                        }
                    }
                }
            }
        }
    }
}
