/*
 * Carries the login exchange between client and server over one task type. On the client, Login
 * packs the name and password as length-prefixed ASCII and waits for the reply; unless the reply
 * is empty, it stores the returned user ID and permissions. On the server, ServerHandleData
 * unpacks the same layout, checks the credentials against the portfolio and replies with session,
 * user ID and permissions. Each side keeps the current user and permissions on its instance. The
 * server raises PermissionsChanged after a successful login.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Evlatia;
using Nyx.Network;
using Nyx.Server;
using MineDex;

namespace MoneylenderEntities3
{
    public class PortfolioProtocol : PersistentNetTask
    {
        private IPortfolioAccess _portfolio;
        private UserPermissions _currentpermission;
        private ClientConnection _myconnection;
        private Guid _currentuserid = Guid.Empty;

        public UserPermissions CurrentPermission
        {
            get => _currentpermission;
            set => _currentpermission = value;
        }
        public Guid CurrentUserID
        {
            get => _currentuserid;
            set => _currentuserid = value;
        }
        /// <summary>
        /// The client-role instance sets no portfolio or connection, and ServerHandleData depends
        /// on both.
        /// </summary>
        public PortfolioProtocol()
            : base(MultitaskRoles.Client)
        {

        }
        public PortfolioProtocol(IPortfolioAccess portfolio, ClientConnection connection)
            : base(MultitaskRoles.Server)
        {
            _portfolio = portfolio;
            MyConnection = connection;
        }
        public ClientConnection MyConnection
        {
            get => _myconnection;
            set => _myconnection = value;
        }
        public event EventHandler PermissionsChanged;

        public UserPermissions Login(string username, string password, out Guid sessionid)
        {
            sessionid = Guid.Empty;
            var result = UserPermissions.None;
            if (username == null)
                username = "";
            if (password == null)
                password = "";
            // Wire layout is one length byte then the name, then one length byte then the
            // password, so each string holds up to 255 ASCII bytes.
            var t = new LocalByteArray();
            var data = Encoding.ASCII.GetBytes(username);
            t.Append((byte)data.Length);
            t.Append(data);
            data = Encoding.ASCII.GetBytes(password);
            t.Append((byte)data.Length);
            t.Append(data);
            try
            {
                data = SendWaitForReply(t.ToArray());
                // An empty reply means refusal. Otherwise bytes 0-15 are the session ID, 16-31 the
                // user ID and 32-35 the permission flags as an Int32.
                if (data.Length != 0)
                {
                    sessionid = Evlatia.Common.ReadGuid(data, 0);
                    CurrentUserID = Evlatia.Common.ReadGuid(data, 16);
                    CurrentPermission = (UserPermissions)BitConverter.ToInt32(data, 32);
                    result = CurrentPermission;
                }
            }
            catch
            {
            }
            // Send or parse failures are swallowed, so the caller sees None and an empty session
            // ID.
            return result;
        }

        /// <summary>
        /// The host's side of Login. The name is looked up among the portfolio's network users
        /// and the password checked against its hash; a blank name is the anonymous user, with the
        /// portfolio's AnonymousPermission. A user whose permissions include Login gets the
        /// connection's session, the user's ID and the permissions; anyone else an empty reply.
        /// </summary>
        public override byte[] ServerHandleData(byte[] networkData)
        {
            // offset points at the password's length byte. For the name "bob", networkData[0] is
            // 3, the password length sits at index 4 and its text starts at index 5.
            int offset = 1 + networkData[0];
            string username = Encoding.ASCII.GetString(networkData, 1, networkData[0]);
            string password = Encoding.ASCII.GetString(networkData, offset + 1, networkData[offset]);

            var permissions = UserPermissions.None;
            var userID = Guid.Empty;
            if (username.Length == 0)
            {
                permissions = _portfolio.PortfolioSettings.AnonymousPermission;
            }
            else
            {
                var user = _portfolio.Read<Records.NetworkUser>().FirstOrDefault(u => string.Equals(u.LoginID, username, StringComparison.OrdinalIgnoreCase));
                if (user != null && PasswordHasher.Verify(password, user.PassHash))
                {
                    permissions = user.Permissions;
                    userID = user.UserID;
                }
            }
            // A failed lookup leaves None, so it ends here too with an empty reply, and the
            // instance's current user stays unchanged.
            if (!permissions.HasFlag(UserPermissions.Login))
                return new byte[0];

            CurrentUserID = userID;
            CurrentPermission = permissions;
            PermissionsChanged?.Invoke(this, EventArgs.Empty);
            var reply = new LocalByteArray();
            // The reply is 36 bytes in the order Login reads them; the user ID is Guid.Empty for
            // the anonymous user.
            reply.Append(new Guid(MyConnection.SessionId).ToByteArray());
            reply.Append(userID.ToByteArray());
            reply.Append((int)permissions);
            return reply.ToArray();
        }

        public override short TaskType => 225;
    }
}
