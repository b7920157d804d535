using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Video.FullMotionVideoAddin.Internal;

namespace ESRI.ArcGIS.Video.Example
{
    /// <summary>
    /// The add-in start: the host hands the startup object its application, then creates the
    /// components that the add-in's declaration names, the extension first, and asks each button
    /// and tool whether it is enabled.
    /// </summary>
    internal static class AddInStart
    {
        internal static void Run()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // The declaration is read from the folder the process started in. Its "assembly"
            // attribute names the add-in file relative to that folder.
            XElement declaration = XElement.Load(Path.Combine(folder, "AddIn.xml"));
            Assembly addIn = Assembly.LoadFrom(Path.Combine(folder, (string)declaration.Attribute("assembly")));
            Console.WriteLine("Add-in: {0} {1}", (string)declaration.Attribute("name"), (string)declaration.Attribute("id"));

            var application = new ApplicationClass();
            // Dockable windows are registered before HostInitialize, so the application already
            // holds them when the startup object receives it.
            foreach (XElement window in declaration.Elements("DockableWindow"))
            {
                application.AddDockableWindow((string)window.Attribute("id"), new DockableWindowClass());
            }
            Console.WriteLine("  startup object takes the application: {0}", new AddInStartupObject().HostInitialize(application));

            // Extensions are created before any button or tool, in declaration order.
            foreach (XElement extension in declaration.Elements("Extension"))
            {
                Console.Write("  extension {0}: ", (string)extension.Attribute("id"));
                try
                {
                    // throwOnError is true, so an unknown class name raises here. The catch below
                    // reports it as "not created".
                    Activator.CreateInstance(addIn.GetType((string)extension.Attribute("class"), true));
                    Console.WriteLine("created");
                }
                catch (Exception ex)
                {
                    // Activator wraps a constructor's exception in TargetInvocationException.
                    // Unwrapping it reports the constructor's own error.
                    Exception cause = ex is TargetInvocationException ? ex.InnerException : ex;
                    Console.WriteLine("not created: {0}", cause.Message);
                    if (cause is FileNotFoundException)
                    {
                        Console.WriteLine("    Mono has no WPF, and the constructor, which shows the licence refusal in a WPF message box, cannot start.");
                    }
                }
            }

            // All child elements are read in document order, and only Button and Tool elements are
            // kept.
            foreach (XElement command in declaration.Elements())
            {
                if (command.Name != "Button" && command.Name != "Tool")
                {
                    continue;
                }
                // Unlike extensions, a failure here is not caught and ends the run.
                object component = Activator.CreateInstance(addIn.GetType((string)command.Attribute("class"), true));
                bool enabled;
                var button = component as Button;
                if (button != null)
                {
                    button.HostUpdate();
                    enabled = button.Enabled;
                }
                else
                {
                    // Anything that is not a Button is cast to Tool, so a class of neither type
                    // throws InvalidCastException.
                    var tool = (Tool)component;
                    tool.HostUpdate();
                    enabled = tool.Enabled;
                }
                Console.WriteLine("  {0} {1}: enabled {2}", command.Name, (string)command.Attribute("id"), enabled);
            }
        }
    }
}
