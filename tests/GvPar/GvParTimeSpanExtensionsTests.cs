using System;
using AvDLL;
using ESRI.ArcGIS.Video.GvPar.Controller;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class GvParTimeSpanExtensionsTests
    {
        class Position : IPositionInfo
        {
            public long Start { get; set; }
            public long End { get; set; }
            public long Current { get; set; }
        }

        /// <summary>
        /// A position unit is a hundredth of a tick, so 1000000000 becomes 10000000 ticks (one
        /// second). The two 199 rows show truncation toward zero: 1.99 gives 1 and -1.99 gives -1,
        /// not -2.
        /// </summary>
        [Theory]
        [InlineData(1000000000L, 10000000L)]
        [InlineData(199L, 1L)]
        [InlineData(-199L, -1L)]
        public void PositionToTicksDividesByOneHundredTowardZero(long position, long ticks)
        {
            Assert.Equal(ticks, GvParTimeSpanExtensions.PositionToTicks(position));
        }

        [Fact]
        public void AsPositionIsOneHundredPositionUnitsPerTick()
        {
            Assert.Equal(1000000000L, TimeSpan.FromSeconds(1).AsPosition());
            Assert.Equal(-1500000000L, TimeSpan.FromSeconds(-1.5).AsPosition());
        }

        [Fact]
        public void EachSpanReadsItsOwnPosition()
        {
            // Start 250 truncates to 2 ticks. End 3000000000 is 3 s and Current 1500000000 is 1.5
            // s.
            var position = new Position { Start = 250, End = 3000000000L, Current = 1500000000L };
            Assert.Equal(new TimeSpan(2), position.StartTimeSpan());
            Assert.Equal(TimeSpan.FromSeconds(3), position.EndTimeSpan());
            Assert.Equal(TimeSpan.FromSeconds(1.5), position.CurrentTimeSpan());
        }
    }
}
