/*
 * Attached MethodName property for a DataGrid that, once set, makes double-clicking a selected row
 * call the public parameterless method of that name on the grid's DataContext. Setting the
 * property runs the changed callback, which constructs an instance whose constructor wires the row
 * hooks on that grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Input;

namespace ESRI.ArcGIS.Video.Common.EventHandlers
{
    public sealed class DoubleClickDataGridRowEventHandler : FrameworkElement
    {
        public DoubleClickDataGridRowEventHandler(DataGrid dataGrid)
        {
            // The method name and DataContext are read at click time, so later changes to either
            // take effect without re-hooking; a row that is not selected is ignored.
            MouseButtonEventHandler handler = (sender, args) =>
            {
                DataGridRow row = sender as DataGridRow;
                if (row != null && row.IsSelected)
                {
                    string eventHandlerMethodName = GetMethodName(dataGrid);
                    Type dataContextType = dataGrid.DataContext.GetType();
                    // GetMethod finds public methods only, and Invoke is given no arguments, so
                    // the target must be public and take no parameters; a name with no match
                    // throws MissingMethodException.
                    MethodInfo methodToInvoke = dataContextType.GetMethod(eventHandlerMethodName);

                    if (methodToInvoke == null)
                    {
                        // the method does not exist on the type, raise an exception
                        throw new MissingMethodException(eventHandlerMethodName);
                    }

                    methodToInvoke.Invoke(dataGrid.DataContext, null);
                }
            };

            // Each row gets the handler when it loads and loses it when it unloads, so only rows
            // currently loaded respond.
            dataGrid.LoadingRow += (s, e) =>
            {
                e.Row.MouseDoubleClick += handler;
            };

            dataGrid.UnloadingRow += (s, e) =>
            {
                e.Row.MouseDoubleClick -= handler;
            };
        }

        public static readonly DependencyProperty MethodNameProperty =
            DependencyProperty.RegisterAttached(
            "MethodName",
            typeof(string),
            typeof(DoubleClickDataGridRowEventHandler),
            new PropertyMetadata((o, e) =>
            {
                DataGrid d = o as DataGrid;
                if (d != null)
                {
                    new DoubleClickDataGridRowEventHandler(d);
                }
            }));

        public static string GetMethodName(DataGrid dataGrid)
        {
            return (string)dataGrid.GetValue(MethodNameProperty);
        }

        public static void SetMethodName(DataGrid dataGrid, string value)
        {
            dataGrid.SetValue(MethodNameProperty, value);
        }
    }
}
