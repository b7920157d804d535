/*
 * Holds one queued callback with its state and lets another thread wait for it to finish. Execute
 * runs the callback, records any exception, then marks completion and pulses under completedLock.
 * WaitForCompletion blocks until that pulse or the timeout and reports whether the item finished.
 */
using System;
using System.Threading;

namespace ESRI.ArcGIS.Video.Common.Threading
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
        Callback.Invoke(State);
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
        System.Threading.Monitor.PulseAll(completedLock);
      }
    }

    public bool WaitForCompletion(TimeSpan timeSpan)
    {
      lock (completedLock)
      {
        // Checking completed first lets a caller that arrives after Execute return at once,
        // instead of waiting out the timeout for a pulse already sent.
        if (!completed)
        {
          System.Threading.Monitor.Wait(completedLock, timeSpan);
        }

        return completed;
      }
    }
  }
}
