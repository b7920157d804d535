// Stand-in for the desktop GIS host API (ESRI.ArcGIS.esriSystem): only the members this project calls.
// Times keep the moment they are set to and move by the offsets applied to them.
using System;
using System.Globalization;

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriTimeStringFormat
    {
        esriTimeStringFormatCompactDateTime
    }

    public interface ITime
    {
        int Year { get; }
        int Month { get; }
        int Day { get; }
        int Hour { get; }
        int Minute { get; }
        int Second { get; }
        void SetFromTimeString(esriTimeStringFormat format, string timeString);
    }

    public interface ITimeOffsetOperator
    {
        void AddSeconds(double seconds);
        void AddMinutes(double minutes);
        void AddHours(double hours);
        void AddDays(double days);
        void AddYears(int years, bool adjustForLeapYear, bool preserveEndOfMonth);
    }

    /// <summary>A moment in time; the compact string form is yyyyMMddHHmmss.</summary>
    public class TimeClass : ITime, ITimeOffsetOperator
    {
        public DateTime Value { get; set; }

        public int Year { get { return Value.Year; } }
        public int Month { get { return Value.Month; } }
        public int Day { get { return Value.Day; } }
        public int Hour { get { return Value.Hour; } }
        public int Minute { get { return Value.Minute; } }
        public int Second { get { return Value.Second; } }

        public void SetFromTimeString(esriTimeStringFormat format, string timeString)
        {
            Value = DateTime.ParseExact(timeString, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        public void AddSeconds(double seconds) { Value = Value.AddSeconds(seconds); }
        public void AddMinutes(double minutes) { Value = Value.AddMinutes(minutes); }
        public void AddHours(double hours) { Value = Value.AddHours(hours); }
        public void AddDays(double days) { Value = Value.AddDays(days); }
        /// <summary>
        /// Both flags are ignored in this stub, unlike the host, which takes them into account.
        /// DateTime.AddYears turns 29 February into 28 February in a year that is not a leap year.
        /// </summary>
        public void AddYears(int years, bool adjustForLeapYear, bool preserveEndOfMonth) { Value = Value.AddYears(years); }
    }

    public interface ITimeValue
    {
    }

    public interface ITimeReference
    {
    }

    public interface ITimeExtent : ITimeValue
    {
        ITime StartTime { get; }
        ITime EndTime { get; }
        void SetExtent(ITime startTime, ITime endTime);
    }

    public class TimeExtentClass : ITimeExtent
    {
        public ITime StartTime { get; private set; }
        public ITime EndTime { get; private set; }

        public void SetExtent(ITime startTime, ITime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }
    }
}

namespace ESRI.ArcGIS.esriSystem
{
    public interface IUID : UID
    {
        bool Compare(UID otherID);
    }
}
