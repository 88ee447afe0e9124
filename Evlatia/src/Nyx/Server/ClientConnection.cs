using System;
using System.Net.Sockets;
using Evlatia.Network;
using Nyx.Network;

namespace Nyx.Server
{
    /// <summary>
    /// A connection a MultitaskServer accepted. Messages for a task type not yet registered on it
    /// go to a new task of the class the server registered for that type.
    /// </summary>
    public class ClientConnection : NyxConnection
    {
        internal ClientConnection(TcpClient client, MultitaskServer server)
        {
            Server = server;
            SessionId = Guid.NewGuid().ToString();
            Start(client);
        }

        public MultitaskServer Server { get; }

        internal override MultitaskHandler CreateTask(short taskType) => Server.CreateTask(taskType, this);
    }
}
