/*
 * Static helpers for walking WPF element trees. They find the nearest ancestor of a given type,
 * step up one level from both visual and content elements, map a point to an element of a type,
 * and push bound values back to their sources across a subtree. TryFindFromPoint builds on
 * TryFindParent, which builds on GetParentObject. Every method catches its own exceptions, logs
 * them, and returns null or default instead of throwing.
 */
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ESRI.ArcGIS.Video.Integration.DragDrop
{
    public static class UIHelpers
    {
        private static ILog log = ApplicationLog.GetLog(typeof(UIHelpers));
        /// <summary>
        /// Walks upward one parent at a time and returns the nearest ancestor that is a T. The
        /// starting element itself is never returned, and reaching the root gives null.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child)
          where T : DependencyObject
        {
            try
            {
                DependencyObject parentObject = GetParentObject(child);
                if (parentObject == null) return null;
                T parent = parentObject as T;
                if (parent != null) return parent;
                else return TryFindParent<T>(parentObject);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Content elements such as text runs are not Visuals, and VisualTreeHelper.GetParent
        /// throws for them. They are therefore resolved through ContentOperations first and then
        /// through their logical Parent.
        /// </summary>
        public static DependencyObject GetParentObject(DependencyObject child)
        {
            try
            {
                if (child == null)
                    return null;

                ContentElement contentElement = child as ContentElement;
                if (contentElement != null)
                {
                    DependencyObject parent = ContentOperations.GetParent(contentElement);
                    if (parent != null) return parent;

                    FrameworkContentElement fce = contentElement as FrameworkContentElement;
                    return fce != null ? fce.Parent : null;
                }

                return VisualTreeHelper.GetParent(child);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                return null;
            }
        }


        /// <summary>
        /// Calls UpdateSource on the binding of each listed property on obj, then recurses
        /// depth-first through every visual child. Values held in controls are thereby written back
        /// to their sources, and properties without a binding are skipped.
        /// </summary>
        public static void UpdateBindingSources(DependencyObject obj, params DependencyProperty[] properties)
        {
            try
            {
                foreach (var dp in properties)
                {
                    var be = BindingOperations.GetBindingExpression(obj, dp);
                    if (be != null)
                    {
                        be.UpdateSource();
                    }
                }

                int count = VisualTreeHelper.GetChildrenCount(obj);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    UpdateBindingSources(child, properties);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }


        /// <summary>
        /// Hit-tests point in the coordinates of reference. It returns the hit element if it is a
        /// T, otherwise its nearest ancestor of type T; a miss returns default.
        /// </summary>
        public static T TryFindFromPoint<T>(UIElement reference, Point point)
          where T : DependencyObject
        {
            try
            {
                DependencyObject element = reference.InputHitTest(point) as DependencyObject;
                if (element == null) 
                    return default(T);
                else if (element is T) 
                    return (T)element;
                else 
                    return TryFindParent<T>(element);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                return default(T);
            }
        }

    }
}
