using System.Collections.Generic;
using ESRI.ArcGIS.Video.Integration.Model;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class VideoItemTests
    {
        [Fact]
        public void ANewInfoIsAnnouncedUnderItsPropertyName()
        {
            var item = new VideoItem(new VideoItemInfo());
            var changed = new List<string>();
            item.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            item.VideoItemInfo = new VideoItemInfo();

            Assert.Equal(new[] { "VideoItemInfo" }, changed);
        }
    }
}
