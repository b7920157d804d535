/*
 * The dedicated thread only sets up and tears down the timer. Start creates the thread under
 * _threadLock. Run calls RunStart, spins until Stop or StopLater clears _isRunning, then calls
 * RunStop and resets the fields so Start can launch again. RunLoop runs on thread-pool threads,
 * where System.Timers.Timer raises Elapsed.
 */
using System;
using System.Threading;
using System.Timers;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Common.Threading
{
  /// <summary>
  /// Keeps a background STA thread alive while a timer calls RunLoop every 5000 ms. Each call gets
  /// a fresh DisposableCollection that is disposed right after. Each instance owns the timer
  /// created by its own RunStart.
  /// </summary>
  public abstract class AbstractWorkerThread
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(AbstractWorkerThread));
    /// <summary>
    /// Guards _thread and _isRunning across Start, Stop, StopLater and the end of Run.
    /// </summary>
    private readonly object _threadLock = new object();
    private Thread _thread;
    private System.Timers.Timer _timer;
    private bool _isRunning;

    /// <summary>
    /// Anything added to the collection lives only for this one tick.
    /// </summary>
    protected abstract void RunLoop(DisposableCollection disposableCollection);

    /// <summary>
    /// Becomes the worker thread's name when Start creates it, so set it before calling Start.
    /// </summary>
    public string Name { get; protected set; }

    private void Run()
    {
      try
      {
        using (var disposableCollection = new DisposableCollection())
        {
          RunStart(disposableCollection);
          // An Interrupt from Stop or StopLater can surface here; it is caught so the finally
          // block still runs RunStop.
          try
          {
            SpinWait sw = new SpinWait();
            while (_isRunning)
            {
              sw.SpinOnce();
            }
          }
          catch (ThreadInterruptedException)
          {
          }
          finally
          {
            // ReSharper disable ResourceCleanupWarning
            RunStop(disposableCollection);
            // ReSharper restore ResourceCleanupWarning
          }
        }
      }
      catch (Exception e)
      {
        // Exceptions from RunStart or RunStop are logged rather than rethrown, because an
        // unhandled exception on a background thread would end the process.
        log.Error(e.Message, e);
      }
      finally
      {
        lock (_threadLock)
        {
          _thread = null;
          _isRunning = false;
        }
      }
    }

    public void Start()
    {
      lock (_threadLock)
      {
        // Calling Start while a thread exists does nothing.
        if (_thread == null)
        {
          // This is set before the thread starts so that Run's loop does not exit at once.
          _isRunning = true;
          Thread thread = new Thread(Run)
          {
            IsBackground = true,
            Name = Name
          };

          // Must precede thread.Start, because SetApartmentState throws once the thread is
          // running.
          thread.SetApartmentState(ApartmentState.STA);
          thread.Start();
          _thread = thread;
        }
      }
    }

    public void Stop(TimeSpan timespan)
    {
      Thread thread = null;
      lock (_threadLock)
      {
        _isRunning = false;
        var otherThread = _thread;
        if (otherThread != null && otherThread.IsAlive)
        {
          otherThread.Interrupt();
          thread = otherThread;
        }
      }
      // Joins outside the lock, because Run's finally block needs _threadLock; joining inside it
      // would block until the timeout.
      if (thread != null)
      {
        thread.Join(timespan);
      }
    }

    /// <summary>
    /// Sends the same signal as Stop but returns without waiting for RunStop to finish.
    /// </summary>
    public void StopLater()
    {
      lock (_threadLock)
      {
        _isRunning = false;
        var otherThread = _thread;
        if (otherThread != null)
        {
          otherThread.Interrupt();
        }
      }
    }

    private void timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      using (var disposableCollection = new DisposableCollection())
      {
        RunLoop(disposableCollection);
      }
    }

    protected virtual void RunStart(DisposableCollection disposableCollection)
    {
      // Unhooks a timer left from an earlier run so that it no longer calls RunLoop.
      if (_timer != null) _timer.Elapsed -= timer_Elapsed;
      _timer = new System.Timers.Timer(5000);
      _timer.Elapsed += timer_Elapsed;
      _timer.Start();
    }

    protected virtual void RunStop(DisposableCollection disposableCollection)
    {
      // Assumes RunStart created _timer; an override that skips the base RunStart leaves the timer
      // null here. The handler stays attached until the next RunStart.
      _timer.Stop();
    }
  }
}
