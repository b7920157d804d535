/*
 * Code-behind for a WPF search control whose only behaviour is setting its start and end date
 * pickers to the current date and time as each one loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Video.Integration.Controller;
using log4net;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideoSearchControl.xaml
    /// </summary>
    public partial class VideoSearchControl : UserControl
    {
        private static ILog log = ApplicationLog.GetLog(typeof(VideoSearchController));

        #region Constructors
        public VideoSearchControl()
        {
            InitializeComponent();
        }
        #endregion

        #region UI Events
        /// <summary>
        /// Loaded can fire again whenever the control re-enters the visual tree, so showing it
        /// again resets any date the user chose.
        /// </summary>
        private void EndDatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            DatePicker datePicker = sender as DatePicker;
            // DisplayDate sets which month the calendar opens on, and SelectedDate sets the value
            // itself.
            datePicker.DisplayDate = DateTime.Now;
            datePicker.SelectedDate = DateTime.Now;
        }

        private void StartDatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            DatePicker datePicker = sender as DatePicker;
            datePicker.DisplayDate = DateTime.Now;
            datePicker.SelectedDate = DateTime.Now;
        }
        #endregion
    }
}
