/*
 * Builds a TaskScheduler bound to a synchronization context, by default one lazily created
 * single-thread STA context per factory instance. Create sends a callback onto that context's
 * thread so FromCurrentSynchronizationContext captures it there, and it relies on Send blocking
 * until that callback has set the scheduler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Threading
{
    public class SingleThreadTaskSchedulerFactory
    {
        public SynchronizationContext Context { get; set; }
        private readonly Singleton<SingleThreadSynchronizationContext> defaultContext =
            new Singleton<SingleThreadSynchronizationContext>(() => new SingleThreadSynchronizationContext("Single Thread Task Scheduler Default Context",ApartmentState.STA));

        public TaskScheduler Create()
        {
            if (Context == null)

            {
                Context = defaultContext.Value;
            }
            TaskScheduler scheduler = null;
            SendOrPostCallback action = state =>
            {
                scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            };
            Context.Send(action, null);

            return scheduler;
        }
    }


}
