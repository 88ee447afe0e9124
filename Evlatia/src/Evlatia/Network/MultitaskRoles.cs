using System;

namespace Evlatia.Network
{
    /// <summary>
    /// The side a task plays on its connection. The product names each side in several ways; the
    /// aliases carry the value of the side they stand for.
    /// </summary>
    public enum MultitaskRoles : byte
    {
        None = 0,
        Client = 1,
        Server = 2,
        Producer = Client,
        TransactionClient = Client,
        InstanceSide = Client,
        AccessControlServer = Server,
        GenericSide = None,
        DoesNotMatter = None,
    }

    /// <summary>
    /// Task types of the Evlatia cloud tasks.
    /// </summary>
    public enum EvlatiaTaskRoles : short
    {
        IRSAuthorizeTaxes = 700,
    }

    /// <summary>
    /// Replies the framework itself gives a task.
    /// </summary>
    public static class TaskSignals
    {
        /// <summary>
        /// The reply to a request that got no answer: the connection is closed or breaks, the wait
        /// times out, no task of that type serves it, or its handler throws.
        /// </summary>
        public static readonly byte[] ErrorSignal = new byte[] { 0, 0, 0, 1, 0, 1, 1, 1 };
    }
}
