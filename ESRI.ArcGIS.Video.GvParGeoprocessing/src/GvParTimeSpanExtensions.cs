/*
 * Converts between player positions and TimeSpan ticks at a fixed ratio of 100 position units per
 * tick, and exposes the start, end and current positions of an IPositionInfo as TimeSpans.
 */
using System;
using AvDLL;

namespace ESRI.ArcGIS.Video.GvParGeoprocessing.Controller
{
    public static class GvParTimeSpanExtensions
    {
        public static long PositionToTicks(long position)
        {
            // Integer division truncates, so a position of 250 becomes 2 ticks, and converting
            // back gives 200, which drops the remainder.
            return position / 100;
        }

        public static long TicksToPosition(long ticks)
        {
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
