using System;
using System.Net;
using System.Net.Sockets;
using Evlatia.Network;
using Nyx.Network;

namespace Evlatia.Cloud.Transfer
{
    /// <summary>
    /// A task that the program runs with the maker's cloud: it sends requests and waits for the
    /// cloud's replies. Its first send opens the link to the cloud when it is on none yet.
    /// </summary>
    public abstract class StandardServerTransfer : MultitaskHandler
    {
        /// <summary>
        /// The cloud's address as host:port: the EVLATIA_CLOUD environment setting (e.g. a
        /// stand-in on 127.0.0.1). The first commit names no address of its own.
        /// </summary>
        public static string CloudAddress => Environment.GetEnvironmentVariable("EVLATIA_CLOUD");

        protected StandardServerTransfer(MultitaskRoles role) : base(role) { }

        /// <summary>
        /// The cloud sends a transfer no requests of its own; any that comes gets an empty reply.
        /// </summary>
        public override byte[] ServerHandleData(byte[] data) => null;

        /// <summary>
        /// Sends data to the cloud and waits for its reply, opening the link first if needed; gives
        /// TaskSignals.ErrorSignal when the cloud can't be reached or doesn't answer in time.
        /// </summary>
        protected new byte[] SendToClient(byte[] data, int timeoutMs = DefaultTimeout)
        {
            if ((Connection == null || Connection.GetState() != System.Data.ConnectionState.Open) && !ConnectToCloud())
                return TaskSignals.ErrorSignal;
            return base.SendToClient(data, timeoutMs);
        }

        private bool ConnectToCloud()
        {
            string address = CloudAddress;
            int colon = address == null ? -1 : address.LastIndexOf(':');
            if (colon < 1 || !int.TryParse(address.Substring(colon + 1), out int port))
                return false;
            try
            {
                var connection = new NyxConnection();
                connection.Connect(new IPEndPoint(Dns.GetHostAddresses(address.Substring(0, colon))[0], port));
                connection.RegisterService(this);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
