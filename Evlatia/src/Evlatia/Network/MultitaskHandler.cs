using System;
using System.Threading;
using Nyx.Network;
using Nyx.Server;

namespace Evlatia.Network
{
    /// <summary>
    /// A task: one kind of conversation (its TaskType) carried on a connection beside other tasks.
    /// Either side may send byte messages to the task of the same type on the other side, which
    /// answers them in ServerHandleData.
    /// </summary>
    public abstract class MultitaskHandler
    {
        /// <summary>
        /// Milliseconds a request waits for its reply unless the caller says otherwise.
        /// </summary>
        public const int DefaultTimeout = 20000;

        private static int lastIndex;

        protected MultitaskHandler(MultitaskRoles role)
        {
            Role = role;
            LocalIndex = Interlocked.Increment(ref lastIndex);
        }

        public MultitaskRoles Role { get; }

        /// <summary>
        /// Identifies the task on the wire; both sides must use the same number.
        /// </summary>
        public abstract short TaskType { get; }

        /// <summary>
        /// Answers a message from the other side. A null answer goes back as an empty reply.
        /// </summary>
        public abstract byte[] ServerHandleData(byte[] data);

        /// <summary>
        /// The connection the task is registered on, or null.
        /// </summary>
        public NyxConnection Connection { get; internal set; }

        /// <summary>
        /// The server that accepted the connection, or null on the side that connected.
        /// </summary>
        public MultitaskServer Server => (Connection as ClientConnection)?.Server;

        /// <summary>
        /// Number of this task in this process.
        /// </summary>
        public int LocalIndex { get; }

        /// <summary>
        /// Number of the task on the other side that sent the last message handled here.
        /// </summary>
        public int RemoteIndex { get; internal set; }

        /// <summary>
        /// Sends data to the other side and waits for its reply; gives TaskSignals.ErrorSignal
        /// when none comes.
        /// </summary>
        protected byte[] SendWaitForReply(byte[] data, int timeoutMs = DefaultTimeout)
        {
            var connection = Connection;
            return connection == null ? TaskSignals.ErrorSignal : connection.Request(this, data, timeoutMs);
        }

        protected byte[] ActivateConnection(byte[] data, int timeoutMs = DefaultTimeout) => SendWaitForReply(data, timeoutMs);

        protected byte[] SendAndWait(byte[] data) => SendWaitForReply(data);

        protected byte[] SendToClient(byte[] data, int timeoutMs = DefaultTimeout) => SendWaitForReply(data, timeoutMs);

        protected byte[] SendRequest(byte[] data, int timeoutSeconds = DefaultTimeout / 1000) => SendWaitForReply(data, timeoutSeconds * 1000);

        protected byte[] SendReceiveData(byte[] data, int timeoutSeconds = DefaultTimeout / 1000) => SendWaitForReply(data, timeoutSeconds * 1000);

        /// <summary>
        /// Sends data to the other side without waiting; its answer is dropped.
        /// </summary>
        protected void SendCommand(byte[] data)
        {
            Connection?.Send(this, NyxConnection.FrameKind.Command, 0, data);
        }

        protected void SendWithoutReply(byte[] data) => SendCommand(data);

        /// <summary>
        /// Takes the task off its connection and tells the other side why.
        /// </summary>
        public void Disconnect(string reason)
        {
            Connection?.Unregister(this, reason);
        }
    }
}
