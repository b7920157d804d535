/*
 * Wraps a single slider that a double-click resets to the value 1, logging any error raised while
 * setting it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    public partial class RangeSliderSmallControl : UserControl
    {
        private static log4net.ILog log = ESRI.ArcGIS.Video.Common.Logging.ApplicationLog.GetLog(typeof(RangeSliderSmallControl));

        public RangeSliderSmallControl()
        {
            InitializeComponent();
        }

        private void RangeSlider_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.RangeSlider.Value = 1;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
    }
}
