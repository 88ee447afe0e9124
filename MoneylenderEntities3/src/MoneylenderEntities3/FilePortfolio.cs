using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MineDex;
using MineDex.Connectors;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3
{
    /// <summary>
    /// A portfolio kept in one password-protected MineDex file (.mlp3) on this computer: every
    /// record table, the portfolio settings (in the file's header data) and the binary data of
    /// records (as BinaryBlock records). Open(path) finds or creates the file;
    /// OpenActualFileWithPassword unlocks it, or gives a new file its password.
    /// </summary>
    public partial class FilePortfolio : IPortfolioAccess
    {
        /// <summary>
        /// The password of a portfolio whose owner has set none.
        /// </summary>
        public const string DefaultPassword = "Moneylender3 Portfolio";

        /// <summary>
        /// The password a file gets when it is rewritten in the current format.
        /// </summary>
        public const string DefaultNewDatabasePassword = DefaultPassword;

        private const string FileDescriptor = "MLP3";
        private const int FileVersion = 3;
        private const int BinaryBlockSize = 2000;

        /// <summary>
        /// Every record table a portfolio file holds.
        /// </summary>
        public static readonly Type[] RecordTypes =
        {
            typeof(Loan), typeof(Borrower), typeof(Lender), typeof(LoanAccount), typeof(LoanTransaction),
            typeof(LoanBorrowerSetting), typeof(LoanLenderSetting), typeof(LoanInterestSetting),
            typeof(LoanPaymentSetting), typeof(LoanPrincipalSetting), typeof(LoanLateFeeSetting),
            typeof(LoanOtherFeeSettings), typeof(LoanEscrowSetting), typeof(EscrowDisbursement),
            typeof(LoanPrepaymentPenaltySetting), typeof(LoanSpecialSetting), typeof(LoanExtensionAccountSetting),
            typeof(LoanAdjustment), typeof(LoanExpense), typeof(Payment), typeof(QuickNote), typeof(CustomValue),
            typeof(Attachment), typeof(AttachmentFolder), typeof(BinaryBlock), typeof(Error), typeof(InventoryItem),
            typeof(NetworkUser), typeof(ApiAccessToken), typeof(NewLoanTemplate), typeof(Template),
            typeof(TemplateChain), typeof(ReportTemplate), typeof(ReportColumn), typeof(ReportFilter),
            typeof(TemplateText), typeof(TemplateShape), typeof(TemplateImage),
            typeof(PrimeIndex), typeof(PrimeRate), typeof(FendaFen.NACHA.AchOdfiInfo)
        };

        private DatabaseConfig config;
        private DBFile file;
        private DataConnector store;
        private Preferences settings = new Preferences();
        private Preferences settingsBefore;
        private bool modified;
        private readonly Dictionary<Guid, LoanSummary> displayLoans = new Dictionary<Guid, LoanSummary>();
        private PortfolioConnectionStates connectionState = PortfolioConnectionStates.NotOpen;
        private SimpleCallback beginRewrite;
        private SimpleCallback endRewrite;
        private ProgressCallback rewriteProgress;

        public event LoanEventHandler LoanRecalculated;
        public event LoanEventHandler LoanAdded;
        public event LoanEventHandler LoanDeleted;
        public event LoanEventHandler NoteCompleted;
        public event SettingsChangedEventHandler SettingsChanged;

        #region Opening and closing

        /// <summary>
        /// Finds the file, or creates it when there is none. False when it cannot be read or
        /// is in use. The portfolio then waits for its password.
        /// </summary>
        public bool Open(string fileName)
        {
            config = new DatabaseConfig
            {
                FilePath = fileName,
                AppDescriptor = FileDescriptor,
                AppVersion = FileVersion,
                BeginReindex = () => beginRewrite?.Invoke(),
                EndReindex = () => endRewrite?.Invoke(),
                UpdateReindex = (current, total, message) => rewriteProgress?.Invoke(current, total, message)
            };
            try
            {
                file = DBFile.AbstractFromFile(config);
            }
            catch (Exception)
            {
                file = null;
            }
            connectionState = file == null ? PortfolioConnectionStates.NotOpen : PortfolioConnectionStates.PasswordRequired;
            return file != null;
        }

        /// <summary>
        /// Unlocks the file with the password; a file that was just created takes it as its
        /// password. False (and still waiting for a password) when the password is wrong. The
        /// portfolio's settings become the program's current ones (Common.Settings) until it
        /// closes.
        /// </summary>
        public bool OpenActualFileWithPassword(string password)
        {
            if (file == null || connectionState == PortfolioConnectionStates.Open)
                return connectionState == PortfolioConnectionStates.Open;

            bool isNew = !file.WasOpened;
            if (isNew && file is NyxDataFile newFile)
            {
                newFile.DeclareLatest(0, Guid.NewGuid(), password);
                newFile.SetupNewFile();
            }
            else if (!file.TryPassword(password))
            {
                connectionState = PortfolioConnectionStates.PasswordRequired;
                return false;
            }

            file.Open();
            var access = new AnnotatedData(file);
            access.WatchWrites += record => modified = true;
            access.WatchWrites += CheckDemoLimits;
            store = new DataConnector(access);
            CheckFileStructure();

            settings = new Preferences();
            byte[] savedSettings = isNew ? null : file.HeaderData;
            if (savedSettings != null && savedSettings.Length > 0)
                settings.Deserialize(savedSettings);
            else
                file.HeaderData = settings.Serialize();
            settingsBefore = Common.Settings;
            Common.Settings = settings;

            connectionState = PortfolioConnectionStates.Open;
            return true;
        }

        /// <summary>
        /// Brings every record table of the file to the layout of its record class, adding the
        /// tables it lacks.
        /// </summary>
        public void CheckFileStructure()
        {
            file.EnsureTemplates(RecordTypes.Select(t => new DataTable(t)).ToList());
        }

        public void Close()
        {
            if (file != null)
            {
                connectionState = PortfolioConnectionStates.Closing;
                file.Close();
                if (Common.Settings == settings && settingsBefore != null)
                    Common.Settings = settingsBefore;
            }
            file = null;
            store = null;
            connectionState = PortfolioConnectionStates.Closed;
        }

        public void BeginOpening(SimpleCallback callback) { beginRewrite = callback; }
        public void UpdateProgress(ProgressCallback callback) { rewriteProgress = callback; }
        public void InPortfolioSaving(SimpleCallback callback) { endRewrite = callback; }

        /// <summary>
        /// True when the file was left in the middle of a rewrite (some data may be lost).
        /// </summary>
        public bool CheckForPendingRequests() => file != null && file.IsCorrupt;
        public void ClearPendingRequests() => file?.IgnoreCorrupt();
        public bool IsUpgradeNecessary() => file != null && !file.IsLatest;

        public string GetFileName() => config?.FilePath;
        public string FileName => GetFileName();
        public bool IsModified() => modified;
        public void SetModified(bool isModified) { modified = isModified; }

        /// <summary>
        /// Copies the open file to the path given.
        /// </summary>
        public bool CreateBackup(string fileName)
        {
            bool copied = file != null && file.copyFile(fileName);
            if (copied)
            {
                settings.LastBackup = DateTime.Now;
                file.HeaderData = settings.Serialize();
            }
            return copied;
        }

        public bool BackupTo(string fileName) => CreateBackup(fileName);
        public void QuickBackup(string path) { CreateBackup(path); }

        /// <summary>
        /// Rewrites the file without the gaps deleted records left; the file is first copied to a
        /// backup beside it.
        /// </summary>
        public void CompressFile() { (file as NyxDataFile)?.CompressFile(); }

        /// <summary>
        /// Writes one CSV file per record table into the folder.
        /// </summary>
        public void ExportToCsv(string folder) { file.ExportOptimized(folder); }

        #endregion

        #region The portfolio

        public Guid PortfolioID => file == null ? Guid.Empty : file.FileID;
        public UserPermissions CurrentPermissions => ~UserPermissions.None;
        public PortfolioConnectionStates ConnectionState => connectionState;
        public PortfolioTypes PortfolioType => PortfolioTypes.File;
        public bool NetworkDebugLogging { get => settings.NetworkLogging; set => settings.NetworkLogging = value; }

        /// <summary>
        /// Setting them saves them into the file and announces them.
        /// </summary>
        public PortfolioSettings PortfolioSettings
        {
            get => settings;
            set
            {
                settings = value;
                Common.Settings = value;
                file.HeaderData = value.Serialize();
                modified = true;
                SettingsChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The next account number in the portfolio's format; the counter moves on.
        /// </summary>
        public string nextAccountNumber()
        {
            string number = settings.NextAccountNumber.ToString(settings.AccountNumberFormat);
            settings.NextAccountNumber++;
            PortfolioSettings = settings;
            return number;
        }

        public void NoteNewLoan(Guid loanID)
        {
            LoanAdded?.Invoke(loanID);
        }

        public LoanDetails GetDetails(Guid loanID) => new LoanDetails(this, loanID);

        /// <summary>
        /// The loan list rows of the loans in any of the statuses, brought up to date. Rows are
        /// kept between calls until ResetDisplayLoans.
        /// </summary>
        public LoanSummary[] GetLoans(LoanClosedStatuses[] statuses)
        {
            return Read<Loan>().Where(l => statuses.Contains(l.Closed)).Select(DisplayRow).ToArray();
        }

        public LoanSummary GetLoan(Guid loanID)
        {
            var loan = Read<Loan>(loanID);
            return loan == null ? null : DisplayRow(loan);
        }

        public void ResetDisplayLoans()
        {
            displayLoans.Clear();
        }

        private LoanSummary DisplayRow(Loan loan)
        {
            if (!displayLoans.TryGetValue(loan.LoanID, out LoanSummary row))
                displayLoans[loan.LoanID] = row = new LoanSummary();
            row.UpdateFromLoan(new LoanData(this, loan));
            return row;
        }

        public List<LoanTransaction> GetTransactions(Guid accountID)
        {
            return store.Matches<LoanTransaction>(t => t.AccountID == accountID).OrderBy(t => t.TransactionSortableNumber).ToList();
        }

        #endregion

        #region Records (IDataConnector)

        public void Write(object target)
        {
            store.Write(target);
        }

        /// <summary>
        /// In demo mode (Common.Limits) a loan takes no more payments than the limit, whoever
        /// writes them (this program, a network client through the host, the API).
        /// </summary>
        private void CheckDemoLimits(MineDex.DynamicRecord record)
        {
            if (record.Template.Name != nameof(Payment) || Common.Limits.PaymentsPerLoan == int.MaxValue)
                return;
            var loanID = (Guid)record[nameof(Payment.LoanID)];
            var paymentID = (Guid)record[nameof(Payment.PaymentID)];
            if (store.Matches<Payment>(p => p.LoanID == loanID).Count(p => p.PaymentID != paymentID) >= Common.Limits.PaymentsPerLoan)
            {
                throw new InvalidOperationException("When running as a demo, you are limited to " + Common.Limits.PaymentsPerLoan + " payments on any loan.");
            }
        }

        public void Delete(object target)
        {
            store.Delete(target);
            modified = true;
        }

        public DataTable GetTemplate<T>() => store.GetTemplate<T>();
        public DataTable GetTemplate(string templateName) => store.GetTemplate(templateName);
        public object Read(Guid id, Type type) => store.Read(id, type);
        public T Read<T>(Guid id) => store.Read<T>(id);
        public T[] Read<T>(Guid[] ids) => store.Read<T>(ids);
        public T[] Read<T>() => store.Read<T>();
        public long Count<T>() => store.Count<T>();
        public T[] Matches<T>(Expression<Func<T, bool>> filter) => store.Matches(filter);
        public T FirstOrDefault<T>(Expression<Func<T, bool>> filter) => store.FirstOrDefault(filter);
        public T SingleOrDefault<T>(Expression<Func<T, bool>> filter) => store.SingleOrDefault(filter);
        public IRecordAccess GetSource() => store.GetSource();

        #endregion

        #region Binary data and custom values

        /// <summary>
        /// The binary data a record keeps under the name, or null.
        /// </summary>
        public byte[] readBinary(Guid recordID, RecordID recordType, string name)
        {
            var blocks = BinaryBlocks(recordID, recordType, name).OrderBy(b => b.BlockNumber).ToList();
            if (blocks.Count == 0)
                return null;
            var data = new byte[blocks[0].TotalByteLength];
            int offset = 0;
            foreach (var block in blocks)
            {
                int length = Math.Min(block.Data.Length, data.Length - offset);
                Array.Copy(block.Data, 0, data, offset, length);
                offset += length;
            }
            return data;
        }

        /// <summary>
        /// Stores the data in blocks of 2000 bytes, in place of what the record kept under the
        /// name. In demo mode the text of notes and custom values beyond their own field is not
        /// kept.
        /// </summary>
        public void saveBinary(Guid recordID, RecordID recordType, string name, byte[] data)
        {
            clearBinary(recordID, recordType, name);
            if (data == null || (!Common.Limits.KeepsLongText && (recordType == RecordID.Quicknote || recordType == RecordID.CustomValue)))
                return;
            long blocks = (data.Length + BinaryBlockSize - 1) / BinaryBlockSize;
            for (int number = 0; number < blocks; number++)
            {
                var part = new byte[Math.Min(BinaryBlockSize, data.Length - number * BinaryBlockSize)];
                Array.Copy(data, number * BinaryBlockSize, part, 0, part.Length);
                store.Write(new BinaryBlock
                {
                    BlockID = Guid.NewGuid(),
                    SourceRecordID = recordID,
                    SourceType = recordType,
                    Title = name,
                    BlockNumber = number + 1,
                    TotalBlocks = blocks,
                    TotalByteLength = data.Length,
                    Data = part
                });
            }
        }

        public void clearBinary(Guid recordID, RecordID recordType, string name)
        {
            foreach (var block in BinaryBlocks(recordID, recordType, name))
                Delete(block);
        }

        private IEnumerable<BinaryBlock> BinaryBlocks(Guid recordID, RecordID recordType, string name)
        {
            return store.Matches<BinaryBlock>(b => b.SourceRecordID == recordID).Where(b => b.SourceType == recordType && b.Title == name);
        }

        public Dictionary<string, string> GetCustomValues(RecordID recordType, Guid recordID)
        {
            var values = new Dictionary<string, string>();
            foreach (var value in CustomValues(recordType, recordID))
            {
                value.RetrieveExtraBinaryData(this);
                values[value.Name] = value.Text;
            }
            return values;
        }

        public string GetCustomValue(RecordID recordType, Guid recordID, string key)
        {
            var value = CustomValues(recordType, recordID).FirstOrDefault(v => v.Name == key);
            if (value == null)
                return null;
            value.RetrieveExtraBinaryData(this);
            return value.Text;
        }

        public void SetCustomValue(RecordID recordType, Guid recordID, string key, string value)
        {
            var custom = CustomValues(recordType, recordID).FirstOrDefault(v => v.Name == key)
                ?? new CustomValue { CustomValueID = Guid.NewGuid(), ParentID = recordID, RecordType = recordType, Name = key };
            custom.Text = value;
            custom.SaveExtraBinaryData(this);
            Write(custom);
        }

        private IEnumerable<CustomValue> CustomValues(RecordID recordType, Guid recordID)
        {
            return store.Matches<CustomValue>(v => v.ParentID == recordID).Where(v => v.RecordType == recordType);
        }

        #endregion
    }
}
