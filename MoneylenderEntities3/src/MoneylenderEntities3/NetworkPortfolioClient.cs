using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using Evlatia.Network;
using MineDex;
using MoneylenderEntities3.Records;
using Nyx.Network;

namespace MoneylenderEntities3
{
    /// <summary>
    /// A portfolio that another Moneylender hosts (NetworkListener), opened over the network.
    /// TestConnection reaches the host and compares its version, TryToLogIn logs in as one of the
    /// portfolio's network users, and ConfirmClientSession opens the portfolio for that session.
    /// Records go through the host's record task (RecordsConnection), the portfolio's operations
    /// through its portfolio task (ModernTaskProvider), and the host's change notices come back as
    /// this portfolio's events.
    /// </summary>
    public class NetworkPortfolioClient : IPortfolioAccess
    {
        private NyxConnection connection;
        private readonly ClientUpdateProtocol versionCheck = new ClientUpdateProtocol(MultitaskRoles.Client);
        private readonly PortfolioProtocol login = new PortfolioProtocol();
        private readonly ModernTaskProvider tasks = new ModernTaskProvider();
        private readonly RecordsConnection records = new RecordsConnection();
        private readonly PortfolioNoticeTask notices;
        private Preferences settings = new Preferences();
        private PortfolioConnectionStates connectionState = PortfolioConnectionStates.NotOpen;
        private string hostName;
        private int portNumber;
        private Guid sessionID;

        public NetworkPortfolioClient()
        {
            notices = new PortfolioNoticeTask(this);
        }

        public event LoanEventHandler LoanRecalculated;
        public event LoanEventHandler LoanAdded;
        public event LoanEventHandler LoanDeleted;
        public event LoanEventHandler NoteCompleted;
        public event SettingsChangedEventHandler SettingsChanged;

        /// <summary>
        /// The version the host runs, once TestConnection has reached it.
        /// </summary>
        public Version HostVersion { get; private set; }

        #region Connecting

        /// <summary>
        /// Connects to the host and asks its version. False when no portfolio host answers there,
        /// or (with ConnectionState VersionMismatch) when it runs another version.
        /// </summary>
        public bool TestConnection(string hostName, int portNumber)
        {
            this.hostName = hostName;
            this.portNumber = portNumber;
            try
            {
                var addresses = Dns.GetHostAddresses(hostName);
                connection = new NyxConnection();
                connection.Connect(new IPEndPoint(addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses[0], portNumber));
            }
            catch (SocketException)
            {
                connectionState = PortfolioConnectionStates.NotOpen;
                return false;
            }
            foreach (var task in new MultitaskHandler[] { versionCheck, login, tasks, records, notices })
                connection.RegisterService(task);

            HostVersion = versionCheck.GetRouterVersion();
            if (HostVersion == null)
                connectionState = PortfolioConnectionStates.NotOpen;
            else if (HostVersion != Common.Version)
                connectionState = PortfolioConnectionStates.VersionMismatch;
            else
                connectionState = PortfolioConnectionStates.Opening;
            return connectionState == PortfolioConnectionStates.Opening;
        }

        /// <summary>
        /// Logs in as the network user; false (and an empty session) when the host refuses.
        /// </summary>
        public bool TryToLogIn(string loginID, string password, out Guid sessionID)
        {
            login.Login(loginID, password, out sessionID);
            return !Guid.Empty.Equals(sessionID);
        }

        /// <summary>
        /// Opens the portfolio for the session the login gave: the record layouts and the
        /// portfolio's settings are read from the host.
        /// </summary>
        public void ConfirmClientSession(Guid sessionID)
        {
            this.sessionID = sessionID;
            records.LoadTemplates();
            settings = tasks.getVPSettings() ?? settings;
            connectionState = PortfolioConnectionStates.Open;
        }

        /// <summary>
        /// The handler gets the text of every failed exchange with the host.
        /// </summary>
        public void HandleCommunicationError(ModernTaskProvider.PortfolioEventHandler handler)
        {
            tasks.PortfolioEvent += handler;
            records.CommunicationError += handler.Invoke;
        }

        public void Close()
        {
            connectionState = PortfolioConnectionStates.Closing;
            connection?.Close();
            connectionState = PortfolioConnectionStates.Closed;
        }

        /// <summary>
        /// host:port, the form a network portfolio is remembered in (after "#net#").
        /// </summary>
        public override string ToString() => hostName + ":" + portNumber;

        #endregion

        #region The portfolio

        /// <summary>
        /// The session this client holds with the host.
        /// </summary>
        public Guid PortfolioID => sessionID;
        public UserPermissions CurrentPermissions => login.CurrentPermission;
        public PortfolioConnectionStates ConnectionState => connectionState;
        public PortfolioTypes PortfolioType => PortfolioTypes.Network;

        /// <summary>
        /// Logs every message of the network tasks (Evlatia.DebugLogging).
        /// </summary>
        public bool NetworkDebugLogging { get => Evlatia.DebugLogging.Enabled; set => Evlatia.DebugLogging.Enabled = value; }

        /// <summary>
        /// Setting them sends them to the host (which keeps its AutoPay settings); they come back
        /// with the host's settings notice.
        /// </summary>
        public PortfolioSettings PortfolioSettings
        {
            get => settings;
            set
            {
                tasks.setVPSettings(value);
                settings = value;
            }
        }

        public string nextAccountNumber() => tasks.AutoShortID();

        /// <summary>
        /// The host recalculates the loan from its start, or (with a date) from that date on.
        /// </summary>
        public void calculateLoan(Guid loanID) => tasks.recalculateLoan(loanID, DateTime.MinValue);
        public void calculateLoan(Guid loanID, DateTime date) => tasks.recalculateLoan(loanID, date);

        /// <summary>
        /// The host recalculates the loan from today on, which brings its amount due up to date.
        /// </summary>
        public void refreshAmountDue(Guid loanID) => tasks.recalculateLoan(loanID, DateTime.Today);

        public Guid copyLoan(Guid loanID) => tasks.copyLoan(loanID);

        /// <summary>
        /// Within the hosted portfolio the host copies the loan; into another portfolio the loan's
        /// package comes from the host (its loan details) and is written there.
        /// </summary>
        public Guid copyLoan(Guid loanID, IPortfolioAccess destination, bool keepIDs = false)
        {
            if (destination == this && !keepIDs)
                return copyLoan(loanID);
            return FilePortfolio.CopyPackage(this, tasks.GetLoanDetails(loanID, records.templates), loanID, destination, keepIDs);
        }
        public void deleteLoan(Guid loanID) => tasks.DeleteLoan(loanID);
        public void NoteNewLoan(Guid loanID) => tasks.noteNewLoan(loanID);
        public void QuickBackup(string path) => tasks.BackupData(path);
        public bool AutoPayReInvite(Guid loanID) => tasks.ResendAutoPayInvite(loanID);
        public bool AutoPayEnrollLoan(Guid loanID, out string message) => tasks.EnrollLoanInAutoPay(loanID, out message);
        public AutoPayIntercom.EnrollmentResponse AutoPayEnrollPortfolio(string userName, string password) => tasks.EnrollPortfolioInAutoPay(userName, password);

        /// <summary>
        /// The loan list rows, built by the host for the columns of these settings.
        /// </summary>
        public LoanSummary[] GetLoans(LoanClosedStatuses[] statuses) => tasks.getDisplayLoans(statuses, settings);
        public LoanSummary GetLoan(Guid loanID) => tasks.GetLoan(loanID, settings);

        /// <summary>
        /// The host builds the rows afresh on every request; the client keeps none.
        /// </summary>
        public void ResetDisplayLoans()
        {
        }

        public LoanDetails GetDetails(Guid loanID) => new LoanDetails(this, loanID);

        public List<LoanTransaction> GetTransactions(Guid accountID)
        {
            return Matches<LoanTransaction>(t => t.AccountID == accountID).OrderBy(t => t.TransactionSortableNumber).ToList();
        }

        #endregion

        #region Binary data and custom values

        public byte[] readBinary(Guid recordID, RecordID recordType, string name) => tasks.GetBinary(recordID, recordType, name);
        public void saveBinary(Guid recordID, RecordID recordType, string name, byte[] data) => tasks.SetBinary(recordID, recordType, name, data);
        public void clearBinary(Guid recordID, RecordID recordType, string name) => tasks.SetBinary(recordID, recordType, name, null);
        public string GetCustomValue(RecordID recordType, Guid recordID, string key) => tasks.GetCustomValue(recordType, recordID, key);
        public void SetCustomValue(RecordID recordType, Guid recordID, string key, string value) => tasks.SetCustomValue(recordType, recordID, key, value);

        public Dictionary<string, string> GetCustomValues(RecordID recordType, Guid recordID)
        {
            var values = new Dictionary<string, string>();
            foreach (var value in Matches<CustomValue>(v => v.ParentID == recordID).Where(v => v.RecordType == recordType))
                values[value.Name] = GetCustomValue(recordType, recordID, value.Name);
            return values;
        }

        #endregion

        #region Records (IDataConnector)

        public DataTable GetTemplate<T>() => GetTemplate(typeof(T).Name);
        public DataTable GetTemplate(string templateName) => records.templates[templateName];
        public void Write(object target) => records.WriteRecord(target);
        public void Delete(object target) => records.DeleteRecord(target);

        public object Read(Guid id, Type type)
        {
            if (Guid.Empty.Equals(id) || !records.templates.TryGetValue(type.Name, out DataTable template))
                return null;
            byte[] row = records.ReadRecord(template.GetTableID(), id);
            return row == null ? null : template.RecordFromBytes(row).ToObject(type);
        }

        public T Read<T>(Guid id) => (T)Read(id, typeof(T));
        public T[] Read<T>(Guid[] ids) => Unpack<T>(records.ReadSome(GetTemplate<T>().GetTableID(), ids));
        public T[] Read<T>() => Unpack<T>(records.ReadAll(GetTemplate<T>().GetTableID()));
        public long Count<T>() => BitConverter.ToInt64(records.ReadCount(GetTemplate<T>().GetTableID()), 0);

        /// <summary>
        /// A filter the record indexes can answer is run by the host; the records it finds (or
        /// all the records of the type) are then filtered here.
        /// </summary>
        public T[] Matches<T>(Expression<Func<T, bool>> filter)
        {
            var template = GetTemplate<T>();
            var optimizer = new ExpressionTraverser(filter, template);
            var found = optimizer.CanOptimize ? Unpack<T>(records.ReadFiltered(template.GetTableID(), optimizer.CreateFilterProcess().Write())) : Read<T>();
            return found.AsQueryable().Where(filter).ToArray();
        }

        public T FirstOrDefault<T>(Expression<Func<T, bool>> filter) => Matches(filter).FirstOrDefault();

        public T SingleOrDefault<T>(Expression<Func<T, bool>> filter) => Matches(filter).SingleOrDefault();

        /// <summary>
        /// The records stay with the host; a network portfolio has no record store of its own.
        /// </summary>
        public IRecordAccess GetSource() => null;

        /// <summary>
        /// The records of a reply of the record task: UInt32 count, then UInt16 length and a
        /// packed row each.
        /// </summary>
        private T[] Unpack<T>(byte[] reply)
        {
            var list = new List<T>();
            if (reply == null)
                return list.ToArray();
            var template = GetTemplate<T>();
            int offset = 4;
            for (uint i = 0; i < BitConverter.ToUInt32(reply, 0); i++)
            {
                int length = BitConverter.ToUInt16(reply, offset);
                var row = new byte[length];
                Array.Copy(reply, offset + 2, row, 0, length);
                offset += 2 + length;
                list.Add((T)template.RecordFromBytes(row).ToObject(typeof(T)));
            }
            return list.ToArray();
        }

        #endregion

        #region Change notices from the host

        internal void RaiseLoanRecalculated(Guid loanID) => LoanRecalculated?.Invoke(loanID);
        internal void RaiseLoanAdded(Guid loanID) => LoanAdded?.Invoke(loanID);
        internal void RaiseLoanDeleted(Guid loanID) => LoanDeleted?.Invoke(loanID);
        internal void RaiseNoteCompleted(Guid noteID) => NoteCompleted?.Invoke(noteID);

        internal void ApplyHostSettings(Preferences newSettings)
        {
            settings = newSettings;
            SettingsChanged?.Invoke(this, newSettings);
        }

        #endregion
    }
}
