using System.Drawing;
using System.Linq;
using AvDLL;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// Annotation shapes as the mixer's factories make them, written out as CGM elements. A colour
    /// element is its header (class 5, the colour's id, length 3) followed by red, green and blue.
    /// </summary>
    public class AnnotationTests
    {
        static byte[] Data(object annotation)
        {
            return (byte[])annotation.GetType().GetProperty("Data").GetValue(annotation);
        }

        static bool HasColour(byte[] data, int id, Color colour)
        {
            int header = (5 << 12) | (id << 5) | 3;
            var element = new byte[] { (byte)(header >> 8), (byte)header, colour.R, colour.G, colour.B };
            return Enumerable.Range(0, data.Length - element.Length + 1).Any(i => data.Skip(i).Take(element.Length).SequenceEqual(element));
        }

        [Theory]
        [InlineData(CGMArcCloseType.OPEN, 4, 29)]
        [InlineData(CGMArcCloseType.CHORD, 29, 4)]
        public void AnArcsStrokeColourIsWrittenAsALineColourWhenOpenAndAsAnEdgeColourWhenClosed(CGMArcCloseType type, int colourId, int otherId)
        {
            var colour = Color.FromArgb(200, 10, 20);
            var arc = Player.Mixer.CreateCircularArc(new Point(50, 50), 10, new Size(10, 0), new Size(0, 10), colour, Color.Blue, type);

            Assert.True(HasColour(Data(arc), colourId, colour));
            Assert.False(HasColour(Data(arc), otherId, colour));
        }
    }
}
