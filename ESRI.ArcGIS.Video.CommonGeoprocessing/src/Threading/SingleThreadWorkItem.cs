/*
 * Wraps one callback and its state so a worker can run it and other threads can wait for the
 * result. Execute records completion, together with any caught exception, under a private lock and
 * pulses waiters. WaitForCompletion blocks until then or until the timeout, and reports whether
 * the item finished.
 */
using System;
using System.Threading;

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Threading
{
    internal class SingleThreadWorkItem
    {
        private readonly object completedLock = new object();
        private bool completed;

        public SingleThreadWorkItem(SendOrPostCallback callback, object state)
        {
            Callback = callback;
            State = state;
        }

        public object State { get; private set; }

        public SendOrPostCallback Callback { get; private set; }

        public Exception Exception { get; private set; }

        public void Execute()
        {
            try
            {
                Callback(State);
                NotifyComplete();
            }
            catch (Exception ex)
            {
                NotifyComplete(ex);
            }
        }

        private void NotifyComplete(Exception e = null)
        {
            lock (completedLock)
            {
                Exception = e;
                completed = true;
                Monitor.PulseAll(completedLock);
            }
        }

        public bool WaitForCompletion(TimeSpan timeSpan)
        {
            lock (completedLock)
            {
                // Checking completed first avoids waiting when Execute has already finished,
                // because a pulse sent earlier is not remembered.
                if (!completed)
                {
                    Monitor.Wait(completedLock, timeSpan);
                }
                return completed;
            }
        }
    }
}
