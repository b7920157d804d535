/*
 * Runs callbacks one at a time, in queue order, on a single dedicated background thread whose
 * apartment state is chosen at construction. Post and Send both add a work item to a queue that
 * also serves as the lock, and the Run loop on the worker takes items from it and executes them.
 * Send then blocks up to sixty minutes for its item and rethrows any exception the callback threw,
 * while Post returns at once. Dispose stops the loop by clearing the run flag and waking the
 * worker.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Threading
{
    public class SingleThreadSynchronizationContext : SynchronizationContext, IDisposable
    {
        /// <summary>
        /// Bounds each empty-queue wait to one minute, so the loop rechecks shouldRun periodically.
        /// </summary>
        private readonly TimeSpan defaultWaitTime = new TimeSpan(0,0,1,0);
        private readonly Queue<SingleThreadWorkItem> workQueue = new Queue<SingleThreadWorkItem>();
        private bool disposed;
        /// <summary>
        /// Volatile because Run reads it outside the lock on every loop pass.
        /// </summary>
        private volatile bool shouldRun;
        private Thread thread;

        public SingleThreadSynchronizationContext(string name, ApartmentState apartmentState = ApartmentState.STA)
        {
            thread = new Thread(Run);
            // Apartment state can only be set before Start.
            thread.TrySetApartmentState(apartmentState);
            thread.Name = (string.IsNullOrEmpty(name) ? "SingleThreadSynchronizationContext": name) + " Worker Thread";
            thread.IsBackground = true;
            thread.Start();
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            var item = EnqueueItem(callback, state);
            item.WaitForCompletion(new TimeSpan(0, 0, 60, 0));
            if (item.Exception != null)
            {
                throw item.Exception;
            }
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            EnqueueItem(callback, state);
        }

        /// <summary>
        /// Returning this means every copy shares one queue and worker thread.
        /// </summary>
        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        ~SingleThreadSynchronizationContext()
        {
            // Passes false, so finalization never calls Stop.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Stop();
                }
            }
            disposed = true;
        }

        private SingleThreadWorkItem DequeueItem(TimeSpan waitTime)
        {
            lock (workQueue)
            {
                if (workQueue.Count == 0)
                {
                    // Releases the lock while waiting; after a pulse or timeout the count is
                    // rechecked, so a timeout yields null.
                    Monitor.Wait(workQueue, waitTime);
                }

                return workQueue.Count > 0 ? workQueue.Dequeue() : null;
            }
        }

        private void EnqueueItem(SingleThreadWorkItem item)
        {
            lock (workQueue)
            {
                workQueue.Enqueue(item);
                Monitor.PulseAll(workQueue);
            }
        }

        private SingleThreadWorkItem EnqueueItem(SendOrPostCallback callback, object state)
        {
            var item = new SingleThreadWorkItem(callback, state);
            EnqueueItem(item);
            return item;
        }

        private void Stop()
        {
            lock (workQueue)
            {
                shouldRun = false;
                Monitor.PulseAll(workQueue);
            }
        }

        private void Run()
        {
            SetSynchronizationContext(this);
            shouldRun = true;
            while (shouldRun)
            {
                var workItem = DequeueItem(defaultWaitTime);
                workItem?.Execute();
            }

            thread = null;
        }
    }
}
