using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Integration.Converters
{
    /// <summary>
    /// A video that is not valid cannot be opened or followed, so its cells are read-only.
    /// </summary>
    public sealed class IsVideoAssessableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Checked while the video plays; unchecking pauses it.
    /// </summary>
    public sealed class IsVideoPlayingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is VideoState && (VideoState)value == VideoState.Playing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? VideoState.Playing : VideoState.Paused;
        }
    }

    public sealed class FollowVideoTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? "Following" : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Lets a TimeSpan take part in the nullable value of an up-down; an empty value reads back as zero.
    /// </summary>
    public sealed class TimeSpanNullableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as TimeSpan?;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as TimeSpan?) ?? TimeSpan.Zero;
        }
    }

    /// <summary>
    /// Shows a time span as days:hours:minutes:seconds, the form the bookmarks use, and a date and time as it is.
    /// </summary>
    public sealed class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan)
                return ((TimeSpan)value).ToString("dd\\:hh\\:mm\\:ss", culture);
            if (value is DateTime)
                return ((DateTime)value).ToString(culture);
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Checks the control, or shows it, while the value is the one the parameter names; checking
    /// it sets that value. The controls of one choice each name their own value, and a two-way
    /// choice names the unchecked value after a comma, as "Hidden,Visible".
    /// </summary>
    public sealed class ValueMatchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isMatch = value != null && value.ToString() == ((string)parameter).Split(',')[0];
            if (targetType == typeof(Visibility))
                return isMatch ? Visibility.Visible : Visibility.Collapsed;
            return isMatch;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var values = ((string)parameter).Split(',');
            if (value is bool && (bool)value)
                return Enum.Parse(targetType, values[0]);
            return values.Length > 1 ? Enum.Parse(targetType, values[1]) : Binding.DoNothing;
        }
    }

    /// <summary>
    /// Shows a time span as whole seconds, the steps the player moves by.
    /// </summary>
    public sealed class SecondsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TimeSpan ? (int?)((TimeSpan)value).TotalSeconds : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return TimeSpan.FromSeconds((value as int?) ?? 0);
        }
    }
}
