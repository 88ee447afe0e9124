using System;
using System.Threading;

/// <summary>
/// Pausing the record workers: a pause request makes the worker release the caller's semaphore
/// and then wait on it until the caller releases it again.
/// </summary>
internal partial class DataStore
{
    internal class LockSoon
    {
        public object ctoken;
        public Semaphore releaser;
    }

    internal class WriteLockSoon
    {
        public object ctoken;
        public Semaphore releaser;
        public Guid userid;
        public SimpleCallback callback;
    }

    /// <summary>
    /// Pauses the read worker once it reaches this request; releaser is released when it has.
    /// </summary>
    public void GetReadLock(LockSoon request)
    {
        QueueRead(new ReadRequest { Id = Guid.Empty, Done = request.releaser });
    }

    /// <summary>
    /// Pauses the write worker once the writes queued before are done.
    /// </summary>
    public void GetWriteLock(WriteLockSoon request)
    {
        QueueWrite(new WriteRequest { Record = null, Done = request.releaser });
    }
}
