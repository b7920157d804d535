using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// Runs code that needs WPF on one STA thread that holds the Application, then lets the
    /// dispatcher finish what that code queued. WPF does not run under Mono, so there the tests
    /// that need it are skipped.
    /// </summary>
    static class Wpf
    {
        public static readonly bool Runs = Type.GetType("System.Windows.Application, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false) != null;
        static Dispatcher ui;

        public static void Run(Action body)
        {
            lock (typeof(Wpf))
            {
                if (ui == null)
                {
                    var ready = new ManualResetEventSlim();
                    var thread = new Thread(() =>
                    {
                        new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                        ui = Dispatcher.CurrentDispatcher;
                        ready.Set();
                        Dispatcher.Run();
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                    ready.Wait();
                }
            }
            ui.Invoke(body);
            ui.Invoke(new Action(() => { }), DispatcherPriority.ContextIdle);
        }
    }

    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute() { if (!Wpf.Runs) Skip = "WPF does not run under Mono"; }
    }

    public sealed class WpfTheoryAttribute : TheoryAttribute
    {
        public WpfTheoryAttribute() { if (!Wpf.Runs) Skip = "WPF does not run under Mono"; }
    }
}
