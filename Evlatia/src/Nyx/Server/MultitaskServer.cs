using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Evlatia.Network;
using Nyx.Network;

namespace Nyx.Server
{
    /// <summary>
    /// Listens on a port and serves the tasks registered with it on every connection it accepts.
    /// </summary>
    public class MultitaskServer
    {
        private readonly TcpListener listener;
        private readonly Dictionary<short, Func<ClientConnection, MultitaskHandler>> factories = new Dictionary<short, Func<ClientConnection, MultitaskHandler>>();
        private readonly List<ClientConnection> connections = new List<ClientConnection>();

        public MultitaskServer(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
            RegisterTask(MultitaskChannel.ChannelTaskType, connection => new MultitaskChannel(MultitaskRoles.Server));
        }

        /// <summary>
        /// The address and port listened on (the port is known once started).
        /// </summary>
        public IPEndPoint LocalEndpoint => (IPEndPoint)listener.LocalEndpoint;

        /// <summary>
        /// Makes the task that serves a task type on a connection, the first time a message of
        /// that type comes on it.
        /// </summary>
        public void RegisterTask(short taskType, Func<ClientConnection, MultitaskHandler> factory)
        {
            lock (factories)
                factories[taskType] = factory;
        }

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "MultitaskServer " + LocalEndpoint }.Start();
        }

        /// <summary>
        /// Stops listening and closes every connection.
        /// </summary>
        public void Stop()
        {
            listener.Stop();
            lock (connections)
            {
                foreach (var connection in connections)
                    connection.Close();
                connections.Clear();
            }
        }

        internal MultitaskHandler CreateTask(short taskType, ClientConnection connection)
        {
            Func<ClientConnection, MultitaskHandler> factory;
            lock (factories)
                factories.TryGetValue(taskType, out factory);
            return factory?.Invoke(connection);
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (connections)
                    {
                        connections.RemoveAll(c => c.GetState() != ConnectionState.Open);
                        connections.Add(new ClientConnection(client, this));
                    }
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public override string ToString() => LocalEndpoint.ToString();
    }
}
