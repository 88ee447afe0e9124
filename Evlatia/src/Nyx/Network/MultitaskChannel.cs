using System;
using System.Linq;
using System.Text;
using Evlatia.Network;

namespace Nyx.Network
{
    /// <summary>
    /// The task that gives a connection its session. The accepting side makes the session when it
    /// accepts the connection; the connecting side asks for it once and keeps it.
    /// </summary>
    public class MultitaskChannel : MultitaskHandler
    {
        public const short ChannelTaskType = 0;

        public MultitaskChannel(MultitaskRoles role) : base(role)
        {
        }

        public override short TaskType => ChannelTaskType;

        public override byte[] ServerHandleData(byte[] data)
        {
            return Encoding.UTF8.GetBytes(Connection.SessionId);
        }

        /// <summary>
        /// The connection's session id, or an empty string when the other side gives none.
        /// </summary>
        public string GetSessionId()
        {
            var connection = Connection;
            if (connection == null)
                return "";
            if (connection.SessionId.Length == 0)
            {
                byte[] reply = SendWaitForReply(new byte[0]);
                if (!reply.SequenceEqual(TaskSignals.ErrorSignal))
                    connection.SessionId = Encoding.UTF8.GetString(reply);
            }
            return connection.SessionId;
        }

        public string GetInstanceId() => GetSessionId();
    }
}
