/*
 * Converts player positions to and from TimeSpan values, where one position unit is a hundredth of
 * a TimeSpan tick, i.e. one nanosecond. It also reads an IPositionInfo's start, end and current
 * positions as TimeSpans through PositionToTicks.
 */
using System;
using AvDLL;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    public static class GvParTimeSpanExtensions
    {
        public static long PositionToTicks(long position)
        {
            // Integer division truncates: position 250 gives 2 ticks, so sub-tick precision is
            // lost.
            return position / 100;
        }

        public static long TicksToPosition(long ticks)
        {
            // One second, 10,000,000 ticks, becomes position 1,000,000,000.
            return ticks * 100;
        }

        public static long AsPosition(this TimeSpan timeSpan)
        {
            return TicksToPosition(timeSpan.Ticks);
        }

        public static TimeSpan StartTimeSpan(this IPositionInfo positionInfo)
        {
            return new TimeSpan(PositionToTicks(positionInfo.Start));
        }

        public static TimeSpan EndTimeSpan(this IPositionInfo positionInfo)
        {
            return new TimeSpan(PositionToTicks(positionInfo.End));
        }

        public static TimeSpan CurrentTimeSpan(this IPositionInfo positionInfo)
        {
            return new TimeSpan(PositionToTicks(positionInfo.Current));
        }
    }
}
