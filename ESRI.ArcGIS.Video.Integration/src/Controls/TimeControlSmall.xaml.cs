/*
 * Edits a time span through three integer dependency properties (Minutes, Seconds, Milliseconds)
 * kept in step with a TimeSpan Value. A change to Value splits it into the parts, and a change to
 * any part rebuilds Value. A static flag stops each callback from setting off the other. Up-down
 * editors are held inside their own minimum and maximum by IntegerUpDown_ValueChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    public partial class TimeControlSmall : UserControl
    {
        private static log4net.ILog log = ESRI.ArcGIS.Video.Common.Logging.ApplicationLog.GetLog(typeof(TimeControlSmall));

        /// <summary>
        /// Static, so the re-entry guard is shared by every instance on the thread; it is cleared
        /// in finally blocks so an exception cannot leave it set.
        /// </summary>
        private static bool _isValueUpdating = false;

       
        public TimeControlSmall()
        {
            InitializeComponent();
        }

        public System.TimeSpan Value
        {
            get { return (System.TimeSpan)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The default is the time of day read once, when the class is first initialized. WPF does
        /// not call OnValueChanged for a default, so the parts stay 0 until Value is set.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(System.TimeSpan),
            typeof(TimeControlSmall), new UIPropertyMetadata(DateTime.Now.TimeOfDay, OnValueChanged));

        public int Minutes
        {
            get { return (int)GetValue(MinutesProperty); }
            set 
            { 
                SetValue(MinutesProperty, value); 
            }
        }

        public static readonly DependencyProperty MinutesProperty =
            DependencyProperty.Register("Minutes", typeof(int),
            typeof(TimeControlSmall), new UIPropertyMetadata((int)0, OnTimeChanged));

        public int Seconds
        {
            get { return (int)GetValue(SecondsProperty); }
            set 
            { 
                SetValue(SecondsProperty, value); 
            }
        }

        public static readonly DependencyProperty SecondsProperty =
            DependencyProperty.Register("Seconds", typeof(int),
            typeof(TimeControlSmall), new UIPropertyMetadata((int)0, OnTimeChanged));

        public int Milliseconds
        {
            get { return (int)GetValue(MillisecondsProperty); }
            set { SetValue(MillisecondsProperty, value); }
        }

        public static readonly DependencyProperty MillisecondsProperty =
            DependencyProperty.Register("Milliseconds", typeof(int),
            typeof(TimeControlSmall), new UIPropertyMetadata((int)0, OnTimeChanged));

        /// <summary>
        /// Splits a new Value into its parts. For 1:02:03.400, Minutes becomes 2, Seconds 3 and
        /// Milliseconds 400; the hour is not copied, and because the guard is set, OnTimeChanged
        /// returns early and Value keeps its hour.
        /// </summary>
        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (_isValueUpdating)
                {
                    return;
                }

                _isValueUpdating = true;

                TimeControlSmall timeControlSmall = obj as TimeControlSmall;

                timeControlSmall.Minutes = ((System.TimeSpan)e.NewValue).Minutes;

                timeControlSmall.Seconds = ((System.TimeSpan)e.NewValue).Seconds;

                timeControlSmall.Milliseconds = ((System.TimeSpan)e.NewValue).Milliseconds;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            finally
            {
                _isValueUpdating = false;
            }

        }

        /// <summary>
        /// Rebuilds Value from the parts with zero days and hours. For Minutes 2, Seconds 5 and
        /// Milliseconds 250, Value becomes 00:02:05.250, and the guard stops OnValueChanged from
        /// writing the parts back.
        /// </summary>
        private static void OnTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (_isValueUpdating)
                {
                    return;
                }

                _isValueUpdating = true;

                TimeControlSmall timeControlSmall = obj as TimeControlSmall;

                timeControlSmall.Value = new System.TimeSpan(0, 0, timeControlSmall.Minutes, timeControlSmall.Seconds, timeControlSmall.Milliseconds);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            finally
            {
                _isValueUpdating = false;
            }
        }

        /// <summary>
        /// An out-of-range value in either direction is replaced by the up-down's Minimum; a null
        /// value compares false both ways and is left alone.
        /// </summary>
        private void IntegerUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                Xceed.Wpf.Toolkit.IntegerUpDown upDown = sender as Xceed.Wpf.Toolkit.IntegerUpDown;

                if (upDown != null)
                {
                    if (upDown.Value > upDown.Maximum)
                    {
                        upDown.Value = upDown.Minimum;
                    }
                    else if (upDown.Value < upDown.Minimum)
                    {
                        upDown.Value = upDown.Minimum;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
    }
}
