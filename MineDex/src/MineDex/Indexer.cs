using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MineDex
{
    /// <summary>
    /// An indexing engine for field types
    /// </summary>
    public abstract class Indexer
    {
        #region Properties
        /// <summary>
        /// The time in milliseconds an indexer should wait shutting down indexing before aborting the thread
        /// </summary>
        private int shutDownTime;

        /// <summary>
        /// The time in milliseconds an indexer should wait shutting down indexing before aborting the thread
        /// </summary>
        public int ShutDownTime
        {
            get
            {
                return shutDownTime;
            }
            set
            {
                shutDownTime = value;
            }
        }

        /// <summary>
        /// The maximum number of pending requests at any moment in time
        /// </summary>
        private int maxPending;

        /// <summary>
        /// The maximum number of pending requests at any moment in time
        /// </summary>
        public int MaxPending
        {
            get { return maxPending; }
            set
            {
                if (!isRunning)
                {
                    maxPending = value;
                }
                else
                {
                    // MaxPending becomes the semaphore's maximum count in Start, so once the
                    // thread runs a new value would have no effect; changing it is refused
                    // instead.
                    throw new Exception("Cannot to change the maximum number of pending requests on an index after processing has started.");
                }
            }
        }

        /// <summary>
        /// Returns the type of this index
        /// </summary>
        public abstract IndexTypes MyType
        {
            get;
        }
        #endregion
        #region Construction
        /// <summary>
        /// Default constructor
        /// </summary>
        public Indexer()
        {
            // The queue is created here and not in Start, so requests submitted before the thread
            // runs are kept and handed over in order.
            pendingRequests = new Queue<API.EvlatiaIndexRequest>();
            isRunning = false;
            isAccepting = true;
            // At 2000 ms Stop polls the thread about twenty times, 100 ms apart, before aborting
            // it.
            shutDownTime = 2000;
            maxPending = 500;
        }
        #endregion
        #region Methods
        private bool ignoreErrors;

        /// <summary>
        /// Gets or sets if the index should continue to operate even under exceptional failures
        /// </summary>
        public bool IgnoreErrors
        {
            get { return ignoreErrors; }
            set { ignoreErrors = value; }
        }

        /// <summary>
        /// Initiates indexer processing
        /// </summary>
        public void Start()
        {
            // StartUp runs before the thread exists, so a subclass can prepare its structures
            // without racing the first request.
            StartUp();

            // The initial count of zero makes the worker block until a Submit or Stop releases it;
            // one release lets one loop pass run.
            requestSignal = new System.Threading.Semaphore(0, maxPending);

            indexThread = new System.Threading.Thread(ProcessRequests);
            indexThread.Start();

            // isRunning is set only after the thread starts; Submit calls Start under its lock, so
            // two callers that reach it at once do not create two threads and two semaphores.
            isRunning = true;
        }

        /// <summary>
        /// Submits a request to the index thread
        /// </summary>
        /// <param name="request">The request to process</param>
        public bool Submit(API.EvlatiaIndexRequest request)
        {
            // Once Stop clears isAccepting, requests are refused with false rather than queued on
            // a queue that is about to be set to null.
            if (isAccepting)
            {
                lock (pendingRequests)
                {
                    // The first Submit starts processing on demand, so Start need not be called
                    // first; under the lock only one of two first Submits starts it.
                    if (!isRunning)
                    {
                        Start();
                    }

                    pendingRequests.Enqueue(request);
                }
                // The release follows the enqueue so the worker never wakes to an empty queue for
                // this request. More than maxPending unconsumed releases make Release throw
                // SemaphoreFullException.
                requestSignal.Release();

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stops indexer processing
        /// </summary>
        public void Stop()
        {
            isAccepting = false;

            if (requestSignal != null)
            {
                // This extra release wakes the worker with nothing queued for it. When the queue
                // is empty the worker sees a count of zero and returns.
                requestSignal.Release();

                // attempt * 100 grows toward shutDownTime, so the total wait is about shutDownTime
                // rounded up to the next 100 ms.
                for (int attempt = 0; indexThread.ThreadState != System.Threading.ThreadState.Stopped && attempt * 100 < shutDownTime; attempt++)
                {
                    System.Threading.Thread.Sleep(100);
                }

                if (indexThread.ThreadState != System.Threading.ThreadState.Stopped)
                {
                    indexThread.Abort();
                }

                // Requests the worker never reached are completed with an empty array, so callers
                // waiting on them get no results instead of waiting forever.
                foreach (API.EvlatiaIndexRequest pendingRequest in pendingRequests)
                {
                    pendingRequest.Complete(new Guid[] { });
                }
            }

            // After Stop the fields are null and isRunning stays true. A later Submit is refused
            // by isAccepting, so the indexer cannot be restarted.
            indexThread = null;
            pendingRequests = null;
            requestSignal = null;

            // Abort is a subclass hook that runs last, after the worker has exited or been
            // aborted, so it does not race with request handling. An index unloaded after a
            // failed load (IgnoreErrors set) is let go even when its hook fails.
            try { Abort(); } catch { if (!IgnoreErrors) throw; }
        }


        /// <summary>
        /// The base does nothing, so overriding is optional.
        /// </summary>
        public virtual void Abort()
        { }

        /// <summary>
        /// Handles all indexing requests in the request queue
        /// </summary>
        private void ProcessRequests()
        {
            // Each successful wait consumes one release, and each release matches either one
            // queued request or the stop signal.
            while (requestSignal.WaitOne())
            {
                // The count is read outside the lock. An empty queue means the wake came from
                // Stop, so the thread ends here.
                if (pendingRequests.Count == 0)
                {
                    return;
                }

                API.EvlatiaIndexRequest request = null;

                lock (pendingRequests)
                {
                    request = pendingRequests.Dequeue();
                }

                // A null request queued by a caller also ends the worker, which leaves any later
                // requests unprocessed.
                if (request == null)
                {
                    break;
                }

                // A request that fails completes without results, so its caller does not wait
                // forever and the worker goes on with the next one.
                try
                {
                switch (request.Type)
                {
                    case IndexRequestType.Insert:
                        // Write requests complete with null. Read requests complete with the
                        // matching ids.
                        Add(request.Value, request.ID);
                        request.Complete(null);
                        break;
                    case IndexRequestType.Change:
                        Change(request.Value, request.ID);
                        request.Complete(null);
                        break;
                    case IndexRequestType.Remove:
                        // Remove takes the id first, in the reverse order from Add and Change.
                        Remove(request.ID, request.Value);
                        request.Complete(null);
                        break;
                    case IndexRequestType.Contains:
                        request.Complete(Contains(request.Value));
                        break;
                    case IndexRequestType.ExactMatch:
                        request.Complete(Find(request.Value));
                        break;
                    case IndexRequestType.StartsWith:
                        request.Complete(StartsWith(request.Value));
                        break;
                    case IndexRequestType.LessThan:
                        request.Complete(LessThan(request.Value));
                        break;
                    case IndexRequestType.GreaterThan:
                        request.Complete(GreaterThan(request.Value));
                        break;
                    case IndexRequestType.InclusiveRange:
                        request.Complete(InclusiveWithin(request.Value));
                        break;
                    case IndexRequestType.ExclusiveRange:
                        request.Complete(ExclusiveWithin(request.Value));
                        break;
                    case IndexRequestType.GreaterThanOrEqual:
                        request.Complete(GreaterThanOrEqual(request.Value));
                        break;
                    case IndexRequestType.LessThanOrEqual:
                        request.Complete(LessThanOrEqual(request.Value));
                        break;
                    case IndexRequestType.BulkInsert:
                        BulkAdd(request.Value, request.ID);
                        request.Complete(null);
                        break;
                    case IndexRequestType.BulkInsertComplete:
                        BulkAddComplete();
                        request.Complete(null);
                        break;
                    default:
                        // An unknown type fails like any other request: it completes without
                        // results.
                        throw new Exception("Unsupported comparison type submitted for index retrieval.");
                }
                }
                catch (Exception)
                {
                    request.Complete(null);
                }
            }
        }

        /// <summary>
        /// Method that searches for all relevant data in the index given a specific result
        /// </summary>
        /// <param name="value">The value to index on in search of exact matches</param>
        protected abstract Guid[] Find(object value);

        /// <summary>
        /// Method that searches for all relevant data in the index given a specific result
        /// </summary>
        /// <param name="value">The value to index on in search of data where the field value starts with the value passed</param>
        protected abstract Guid[] StartsWith(object value);

        /// <summary>
        /// Method that searches for all relevant data in the index given a specific result
        /// </summary>
        /// <param name="value">The value to index on in search of data where the field value contains the value passed</param>
        protected abstract Guid[] Contains(object value);

        /// <summary>
        /// Method that searches for all relevant data in the index given a less than parameter
        /// </summary>
        /// <param name="value">The value to index on in search of less than values</param>
        protected abstract Guid[] LessThan(object value);

        /// <summary>
        /// Method that searches for all relevant data in the index given a less than or equal parameter
        /// </summary>
        /// <param name="value">The value to index on in search of less than values</param>
        protected abstract Guid[] LessThanOrEqual(object value);

        /// <summary>
        /// Method that searches for all relevant data in the index given a greater than parameter
        /// </summary>
        /// <param name="value">The value to index on in search of greater than values</param>
        protected abstract Guid[] GreaterThan(object value);

        /// <summary>
        /// Method that searches for all relevant data in the index given a greater than or equal parameter
        /// </summary>
        /// <param name="value">The value to index on in search of greater than values</param>
        protected abstract Guid[] GreaterThanOrEqual(object value);

        /// <summary>
        /// Method that searches for all relevant data in the index between two values
        /// </summary>
        /// <param name="values">The values to index on in search of values between</param>
        protected abstract Guid[] InclusiveWithin(object values);

        /// <summary>
        /// Method that searches for all relevant data in the index between and excluding two values
        /// </summary>
        /// <param name="values">The values to index on in search of values between and excluding the two given values</param>
        protected abstract Guid[] ExclusiveWithin(object values);

        /// <summary>
        /// Adds the value of a field to the index
        /// </summary>
        /// <param name="value">The value in the field</param>
        /// <param name="id">The ID of the entity being added to the index</param>
        protected abstract void Add(object value, Guid id);

        /// <summary>
        /// Modifies the value of an existing value in the index
        /// </summary>
        /// <param name="value">The new value in the field for the entity</param>
        /// <param name="id">The ID of the entity being modified from the index</param>
        protected abstract void Change(object value, Guid id);

        /// <summary>
        /// Removes an item from the index
        /// </summary>
        /// <param name="id">The ID of the entity being removed from the index</param>
        /// <param name="value">The value of the entity being removed from the index</param>
        protected abstract void Remove(Guid id, object value);

        /// <summary>
        /// Called when the indexer starts
        /// </summary>
        protected abstract void StartUp();

        /// <summary>
        /// Adds a value to the index in bulk
        /// </summary>
        /// <param name="value">The value being indexed on</param>
        /// <param name="id">The reference to the entity to which the value references</param>
        protected abstract void BulkAdd(object value, Guid id);

        /// <summary>
        /// Called when a bulk insert is complete
        /// </summary>
        protected abstract void BulkAddComplete();
        #endregion
        #region Used Members
        /// <summary>
        /// The queue of pending requests
        /// </summary>
        private Queue<API.EvlatiaIndexRequest> pendingRequests;

        /// <summary>
        /// The thread upon which the indexer operates
        /// </summary>
        private System.Threading.Thread indexThread;

        /// <summary>
        /// Indicates if the indexer is currently running, or stopped
        /// </summary>
        private bool isRunning;
        
        /// <summary>
        /// Indicates if the indexer has not been shut-down or is about to be stopped
        /// </summary>
        private bool isAccepting;

        /// <summary>
        /// Limits the number of concurrent indexing requests
        /// </summary>
        private System.Threading.Semaphore requestSignal;
        #endregion
    }
}
