/*
 * Turns a boxed VideoFileType into a WPF Visibility for one-way bindings, so the bound element
 * shows only for archived video.
 */
using System;
using System.Windows.Data;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geometry;
using System.Windows;


namespace ESRI.ArcGIS.Video.Common.Converters
{
    public sealed class ArchivedVideoToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// The targetType, parameter and culture arguments are ignored, so the result depends only
        /// on the enum value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed VideoFileType; any other value makes the unboxing cast
            // throw.
            Common.Enums.VideoFileType type = (Common.Enums.VideoFileType)value;
            if (type == Common.Enums.VideoFileType.Archive)
            {
                return Visibility.Visible;
            }
            else
            {
                // Every other enum member, and any undefined numeric value cast to the enum, lands
                // here; Collapsed also frees the element's layout space, unlike Hidden.
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Supports one-way binding only.
            throw new NotImplementedException();
        } 

        #endregion
    }
}
