using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Nyx.Server;

namespace MoneylenderEntities3
{
    /// <summary>
    /// Hosts an open portfolio for other Moneylender instances (NetworkPortfolioClient) on the
    /// portfolio's NetworkPort: the version check (task 254), the login (225), and for a logged-in
    /// connection the portfolio task (257), the record task (RecordsConnection) and the change
    /// notices (258), which announce the portfolio's events to every logged-in client. With
    /// EnableApiAccess set it also serves the HTTP API (ApiRequestHandler) on ApiPort.
    /// </summary>
    public class NetworkListener
    {
        private readonly IPortfolioAccess portfolio;
        private readonly Dictionary<ClientConnection, PortfolioProtocol> logins = new Dictionary<ClientConnection, PortfolioProtocol>();
        private readonly List<PortfolioNoticeTask> notices = new List<PortfolioNoticeTask>();
        private MultitaskServer server;
        private ApiRequestHandler api;

        public NetworkListener(IPortfolioAccess portfolio)
        {
            this.portfolio = portfolio;
            portfolio.LoanRecalculated += id => Announce(n => n.SendLoanModified(id));
            portfolio.LoanAdded += id => Announce(n => n.SendLoanAdded(id));
            portfolio.LoanDeleted += id => Announce(n => n.SendLoanDeleted(id));
            portfolio.NoteCompleted += id => Announce(n => n.SendNoteCompleted(id));
            portfolio.SettingsChanged += (sender, settings) => Announce(n => n.SendPortfolioSettings(settings));
        }

        /// <summary>
        /// The port listened on (the actual one when NetworkPort is 0).
        /// </summary>
        public int Port => server.LocalEndpoint.Port;

        /// <summary>
        /// Starts hosting, and the API when the settings' EnableApiAccess is set: it sends
        /// statements with the e-mail settings given and writes its daily access logs into
        /// logFolder.
        /// </summary>
        public void Start(TemplatePrinter.SmtpEmailParameters emailSettings = null, string logFolder = null)
        {
            server = new MultitaskServer(IPAddress.Any, portfolio.PortfolioSettings.NetworkPort);
            server.RegisterTask(254, connection => new ClientUpdateProtocol(MultitaskRoles.Server));
            server.RegisterTask(225, Login);
            server.RegisterTask(257, connection => LoggedIn(connection, login => new ModernTaskProvider(portfolio, new Guid(connection.SessionId), login.CurrentPermission)));
            server.RegisterTask(RecordsConnection.TaskID, connection => LoggedIn(connection, login => new RecordsConnection(portfolio.GetSource())));

            server.Start();
            if (portfolio.PortfolioSettings.EnableApiAccess)
            {
                api = new ApiRequestHandler();
                api.Initialize(portfolio, emailSettings, logFolder);
            }
        }

        public void Stop()
        {
            api?.Stop();
            api = null;
            server?.Stop();
            server = null;
        }

        /// <summary>
        /// A successful login also gives the connection the task that sends it the notices.
        /// </summary>
        private PortfolioProtocol Login(ClientConnection connection)
        {
            var login = new PortfolioProtocol(portfolio, connection);
            login.PermissionsChanged += (sender, e) =>
            {
                var notice = new PortfolioNoticeTask();
                notice.EnableNotices();
                connection.RegisterService(notice);
                lock (notices)
                    notices.Add(notice);
            };
            lock (logins)
                logins[connection] = login;
            return login;
        }

        /// <summary>
        /// The task for a connection whose user has logged in; none before.
        /// </summary>
        private Evlatia.Network.MultitaskHandler LoggedIn(ClientConnection connection, Func<PortfolioProtocol, Evlatia.Network.MultitaskHandler> task)
        {
            PortfolioProtocol login;
            lock (logins)
                logins.TryGetValue(connection, out login);
            return login != null && login.CurrentPermission.HasFlag(UserPermissions.Login) ? task(login) : null;
        }

        private void Announce(Action<PortfolioNoticeTask> send)
        {
            lock (notices)
            {
                notices.RemoveAll(n => n.Connection == null || n.Connection.GetState() != System.Data.ConnectionState.Open);
                foreach (var notice in notices)
                    send(notice);
            }
        }
    }
}
