/*
 * Two string extensions parse date text with Convert.ToDateTime under the current culture and
 * reformat it; neither produces a numeric timestamp.
 */
using System;

namespace ESRI.ArcGIS.Video.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static string ConvertESRITimeToUNIXTime(this string esriTime)
        {
            //"2009-06-15T13:45:30",UNIX timestamp
            DateTime conversion = Convert.ToDateTime(esriTime);
            // For "2009-06-15T13:45:30" this gives "Jun. 15, 2009. 13:45:30.000" under English
            // month names.
            string dateString = conversion.ToString("MMM. dd, yyyy. H:mm:ss.fff");
            return dateString;
        }
        public static string ConvertUNIXTimetoESRITime(this string unixTime)
        {
            DateTime conversion = Convert.ToDateTime(unixTime);
            // The same input gives "06-15-2009 13:45:30".
            string dateString = conversion.ToString("MM-dd-yyyy HH:mm:ss");
            return dateString;
        }
    }
}
