using System;
using System.Collections.Generic;
using System.Threading;

namespace MoneylenderEntities3
{
    /// <summary>
    /// Runs a background thread that polls a queue of record IDs
    /// until it is disposed.
    /// </summary>
    public class ReportBackgroundWorker : IDisposable
    {
        Thread bwThread;
        Queue<Guid> workQueueRecordIDs = new Queue<Guid>();
        bool bwThreadActive = true;

        public ReportBackgroundWorker()
        {
            bwThread = new Thread(this.threadMethod);
            bwThread.Start();
        }

        public void Dispose()
        {
            bwThreadActive = false;
            // Thread.Abort ends the loop at once; bwThreadActive alone would only stop it on the
            // next pass.
            if (bwThread != null) bwThread.Abort();
            bwThread = null;
        }

        void threadMethod() // passed as a thread runner to Thread call at init
        {
            // The queue is only read for its count here, so the loop just idles at 10 ms or 1 ms
            // intervals until disposed.
            while (bwThreadActive)
            {
                if (workQueueRecordIDs.Count < 1) // nothing is on the queue
                    Thread.Sleep(10); // sleep for 10ms
                else
                    Thread.Sleep(1);
            }
        }
    }
}
