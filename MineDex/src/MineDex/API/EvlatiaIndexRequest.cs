/*
 * Carries one lookup or update to an index and blocks the constructing thread until the index
 * answers. The constructor hands itself to Submit; when Submit returns true it waits on an empty
 * semaphore, and SetResults (or Complete, which forwards to it) stores the Guids and releases that
 * wait. When Submit returns false the constructor returns at once.
 */
using System;

namespace MineDex.API
{
    public class EvlatiaIndexRequest
    {
        private Guid[] _results;
        private System.Threading.Semaphore _lock;
        private IndexRequestType _type;
        private Object _value;
        private Guid _id;

        /// <summary>
        /// Requests without a record ID use Guid.Empty.
        /// </summary>
        public EvlatiaIndexRequest(EvlatiaIndex Index, IndexRequestType Type, Object Value) : this(Index, Type, Value, Guid.Empty) { }
        public EvlatiaIndexRequest(EvlatiaIndex Index, IndexRequestType Type, Object Value, Guid ID)
        {
            // Initial count 0 and maximum 1: WaitOne blocks until the first Release, and a second
            // Release with no wait between throws SemaphoreFullException.
            this._lock = new System.Threading.Semaphore(0, 1);
            this._type = Type;
            this._value = Value;
            this._id = ID;

            // If the index calls SetResults before WaitOne runs, the count is already 1 and the
            // wait returns at once.
            if (Index.Submit(this))
                this._lock.WaitOne();
        }

        public IndexRequestType Type { get { return this._type; } }
        public Object Value { get { return this._value; } }
        public Guid ID { get { return this._id; } }
        public Guid[] Results { get { return this._results; } }

        public void SetResults(Guid[] Results)
        {
            this._results = Results;
            this._lock.Release();
        }

        public void Complete(Guid[] Results)
        {
            SetResults(Results);
        }
    }
}
