/*
 * Runs every posted or sent callback, in queue order, on one dedicated background thread. The
 * thread installs this context as its current context, then drains workQueue. EnqueueItem adds an
 * item and pulses; DequeueItem waits up to a minute for work. Send blocks until its item finishes
 * and rethrows the item's exception; Post returns at once. Dispose clears shouldRun and pulses, so
 * the loop ends at its next check of shouldRun.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ESRI.ArcGIS.Video.Common.Threading
{
  public class SingleThreadSynchronizationContext : SynchronizationContext, IDisposable
  {
    private bool disposed;

    /// <summary>
    /// Caps each idle wait, so the loop re-checks shouldRun at least once a minute even without a
    /// pulse.
    /// </summary>
    private readonly TimeSpan defaultWaitTime = new TimeSpan(0, 0, 1, 0);
    private volatile bool shouldRun;
    private readonly Queue<SingleThreadWorkItem> workQueue = new Queue<SingleThreadWorkItem>();

    private Thread thread;

    public SingleThreadSynchronizationContext(string name, ApartmentState apartmentState = ApartmentState.STA)
    {
      thread = new Thread(Run);
      // Returns false instead of throwing if the state cannot be applied.
      thread.TrySetApartmentState(apartmentState);
      // A null or empty name gives "SingleThreadSynchronizationContext Worker Thread"; the name
      // "Video" gives "Video Worker Thread".
      thread.Name = (string.IsNullOrEmpty(name) ? "SingleThreadSynchronizationContext" : name) + " Worker Thread";
      // Background, so a context that is never disposed does not keep the process alive.
      thread.IsBackground = true;
      thread.Start();
    }

    ~SingleThreadSynchronizationContext()
    {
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
        if (disposing)
          Stop();
      disposed = true;
    }

    private SingleThreadWorkItem DequeueItem(TimeSpan waitTime)
    {
      lock (workQueue)
      {
        if (workQueue.Count == 0)
        {
        // A pulse from EnqueueItem or Stop, or the timeout, wakes this wait; a null return means
        // no item arrived.
        System.Threading.Monitor.Wait(workQueue, waitTime);
        }
        return workQueue.Count > 0 ? workQueue.Dequeue() : null;
      }
    }

    private void EnqueueItem(SingleThreadWorkItem item)
    {
      lock (workQueue)
      {
        workQueue.Enqueue(item);
        // Pulsing under the same lock means a waiting DequeueItem sees the new item when it
        // reacquires the lock.
        System.Threading.Monitor.PulseAll(workQueue);
      }
    }

    private SingleThreadWorkItem EnqueueItem(SendOrPostCallback callback, object state)
    {
      var item = new SingleThreadWorkItem(callback, state);
      EnqueueItem(item);
      return item;
    }

    public override void Send(SendOrPostCallback callback, object state)
    {
      SingleThreadWorkItem item = EnqueueItem(callback, state);
      // Waits at most 60 minutes; if the item has not finished by then, Send returns without
      // throwing. Send must not be called from this context's own thread, because the queued item
      // runs only after the current one returns.
      item.WaitForCompletion(new TimeSpan(0, 0, 60, 0));
      if (item.Exception != null) { throw item.Exception; }
    }

    public override void Post(SendOrPostCallback callback, object state)
    {
      EnqueueItem(callback, state);
    }

    public override SynchronizationContext CreateCopy()
    {
      // Returning this instance means every copy shares the one queue and thread.
      return this;
    }

    private void Stop()
    {
      lock (workQueue)
      {
        shouldRun = false;
        System.Threading.Monitor.PulseAll(workQueue);
      }
    }

    private void Run()
    {
      // Lets code run by items, such as TaskScheduler.FromCurrentSynchronizationContext, find this
      // context.
      SetSynchronizationContext(this);
      shouldRun = true;
      while (shouldRun)
      {
        var item = DequeueItem(defaultWaitTime);
        if (item != null)
        {
          item.Execute();
        }
      }
      thread = null;
    }
  }
}
