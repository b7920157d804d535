/*
 * Drives a System.Timers.Timer from two properties of an observed object, read by reflection. A
 * TimeSpan property named by intervalPropertyName sets the interval, and an optional bool property
 * named by enabledPropertyName starts or stops the timer. Assigning NotificationSource moves the
 * PropertyChanged subscription and applies both properties; later change events reapply the
 * matching one. Each tick calls TimerAction with the signal time, through Dispatcher when one is
 * set. The semaphore caps concurrent ticks.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;
using System.Windows.Threading;

namespace ESRI.ArcGIS.Video.Common.Threading
{
  public class TimerHelper
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(TimerHelper));
    readonly System.Timers.Timer timer;
    readonly string intervalPropertyName;
    readonly string enabledPropertyName;
    /// <summary>
    /// Starts with maxThreadCount free slots, so a value of 1 lets only one tick run at a time;
    /// SemaphoreSlim rejects a maximum below 1.
    /// </summary>
    readonly System.Threading.SemaphoreSlim semaphore;
    private INotifyPropertyChanged notificationSource;

    public TimerHelper(INotifyPropertyChanged notificationSource, string intervalPropertyName, string enabledPropertyName, int maxThreadCount)
    {
      if (String.IsNullOrEmpty(intervalPropertyName))
      {
        throw new ArgumentException("intervalPropertyName must be specified", "intervalPropertyName");
      }

      this.intervalPropertyName = intervalPropertyName;
      // May be null or empty; then the timer runs only through explicit Start and Stop calls.
      this.enabledPropertyName = enabledPropertyName;

      timer = new System.Timers.Timer();
      timer.Elapsed += TimerElapsed;
      TimerAction = dateTime =>
      {
        // Example of time action. This is just to initialize it to something
      };
      // Goes through the setter, so the subscription, interval and enabled state apply at once.
      NotificationSource = notificationSource;

      semaphore = new System.Threading.SemaphoreSlim(maxThreadCount, maxThreadCount);
    }


    /// <summary>
    /// When set, TimerAction runs on this dispatcher's thread while the timer thread waits.
    /// </summary>
    public Dispatcher Dispatcher { get; set; }

    public void Start()
    {
      timer.Start();
    }

    public void Stop()
    {
      timer.Stop();
    }

    public INotifyPropertyChanged NotificationSource
    {
      get
      {
        return notificationSource;
      }
      set
      {
        var currentValue = notificationSource;
        // Unhooks the old source so it no longer drives this timer.
        if (currentValue != null)
        {
          currentValue.PropertyChanged -= HandlePropertyChanged;
        }

        var newValue = value;
        if (newValue != null)
        {
          newValue.PropertyChanged += HandlePropertyChanged;
        }

        notificationSource = newValue;

        // Reapplied for every new source; a null source gives the 60000 ms fallback.
        timer.Interval = GetIntervalAsMilliseconds();

        // Without an enabled property, the running state is left as it was.
        if (!String.IsNullOrEmpty(enabledPropertyName))
        {
          if (GetEnabledProperty())
          {
            Start();
          }
          else
          {
            Stop();
          }

        }

      }
    }

    public Action<DateTime> TimerAction { get; set; }

    private double GetIntervalAsMilliseconds()
    {
      if (NotificationSource == null)
      {
        return 60000;
      }
      // Finds only a public property of type TimeSpan; a wrong name or type throws below. A value
      // of 2.5 seconds gives 2500, and zero or a negative span makes the Interval assignment
      // throw.
      PropertyInfo pi = NotificationSource.GetType().GetProperty(intervalPropertyName, typeof(TimeSpan));
      if (pi == null)
      {
        throw new ArgumentException(intervalPropertyName + " does not return a TimeSpan on object " + notificationSource.GetType());
      }
      TimeSpan interval = (TimeSpan)pi.GetValue(NotificationSource, null);
      return interval.TotalMilliseconds;
    }

    private bool GetEnabledProperty()
    {
      // With no source, the timer counts as disabled.
      if (NotificationSource == null)
      {
        return false;
      }
      PropertyInfo pi = NotificationSource.GetType().GetProperty(enabledPropertyName, typeof(Boolean));
      if (pi == null)
      {
        throw new ArgumentException(enabledPropertyName + " does not return a bool on object " + notificationSource.GetType());
      }
      bool value = (bool)pi.GetValue(NotificationSource, null);
      return value;
    }

    /// <summary>
    /// Updates the timer interval, or starts or stops the timer, when the corresponding property changes.
    /// </summary>
    void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      try
      {
        // Names are matched ignoring case, so a PropertyChanged for "interval" matches "Interval".
        if (e.PropertyName.Equals(intervalPropertyName, StringComparison.InvariantCultureIgnoreCase))
        {
          timer.Interval = GetIntervalAsMilliseconds();
        }
        else if (e.PropertyName.Equals(enabledPropertyName, StringComparison.InvariantCultureIgnoreCase))
        {
          if (GetEnabledProperty())
          {
            timer.Start();
          }
          else
          {
            timer.Stop();
          }
        }
      }
      catch (Exception ex)
      {
        // Reflection and interval errors are logged so that they do not propagate into the object
        // that raised PropertyChanged.
        log.Error(ex.Message, ex);
      }
    }

    void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      // Wait(0) takes a slot without blocking; when every slot is busy, the tick is skipped rather
      // than queued.
      if (semaphore.Wait(0))
      {
        try
        {
          if (Dispatcher != null)
          {
            // Invoke blocks this pool thread until the action ends, so the slot is held for the
            // whole run.
            Dispatcher.Invoke(TimerAction, e.SignalTime);
          }
          else
          {
            TimerAction(e.SignalTime);
          }
        }
        finally
        {
          // Released in finally so that a throwing action does not permanently use up a slot.
          semaphore.Release();
        }
      }
    }
  }
}
