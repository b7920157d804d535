/*
 * Builds a TaskScheduler that runs tasks through Context. When no Context is set, it uses a lazily
 * created STA SingleThreadSynchronizationContext owned by this factory. Create sends a callback
 * into the context so that FromCurrentSynchronizationContext captures it.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.Video.Common.Threading
{
  public class SingleThreadTaskSchedulerFactory
  {
    private readonly Singleton<SingleThreadSynchronizationContext> defaultContext =
      new Singleton<SingleThreadSynchronizationContext>(() => new SingleThreadSynchronizationContext("Single Thread Task Scheduler Default Context", 
ApartmentState.STA)
                 );

    public SynchronizationContext Context { get; set; }

    public TaskScheduler Create()
    {
      if (Context == null) Context = defaultContext.Value;

      TaskScheduler scheduler = null;

      SendOrPostCallback callback = (state) =>
      {
        scheduler = TaskScheduler.FromCurrentSynchronizationContext();
      };

      // Send returns only after the callback ran, so scheduler is set; if the callback never runs,
      // null is returned.
      Context.Send(callback, null);

      return scheduler;
    }
  }
}
