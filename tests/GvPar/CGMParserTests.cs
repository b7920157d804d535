using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ESRI.ArcGIS.Video.GvPar.Controller;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// CGM annotations in the binary encoding, built here: each element is a 16-bit header (class,
    /// id, parameter length) followed by its big-endian parameters, padded to an even length.
    /// Points are 16-bit integers and colours are one byte per red, green and blue.
    /// </summary>
    public class CGMParserTests
    {
        static byte[] El(int cls, int id, params int[] bytes)
        {
            int header = (cls << 12) | (id << 5) | bytes.Length;
            var all = new[] { header >> 8, header & 0xff }.Concat(bytes).Select(b => (byte)b);
            return (bytes.Length % 2 == 1 ? all.Concat(new byte[1]) : all).ToArray();
        }

        static int[] W(params int[] words) { return words.SelectMany(w => new[] { w >> 8, w & 0xff }).ToArray(); }

        static int[] Str(string s) { return new[] { s.Length }.Concat(s.Select(c => (int)c)).ToArray(); }

        static byte[] Cgm(params byte[][] elements) { return elements.SelectMany(e => e).ToArray(); }

        /// <summary>A long-form element: the length follows the header in a word of its own, whose top bit says another partition follows.</summary>
        static byte[] Long(int cls, int id, int[] partition, int[] next = null)
        {
            int header = (cls << 12) | (id << 5) | 31;
            var all = new[] { header >> 8, header & 0xff }.Concat(W((next == null ? 0 : 0x8000) | partition.Length)).Concat(partition);
            if (next != null)
                all = all.Concat(W(next.Length)).Concat(next);
            var bytes = all.Select(b => (byte)b).ToList();
            if (bytes.Count % 2 == 1)
                bytes.Add(0);
            return bytes.ToArray();
        }

        static string Colour(object brush) { return ((SolidColorBrush)brush).Color.ToString(); }

        [WpfFact]
        public void PolylineTakesItsPointsAndTheLineColourWidthCapAndJoin()
        {
            Wpf.Run(() =>
            {
                var line = (Polyline)Assert.Single(new CGMParser().Parse(Cgm(
                    El(5, 4, 255, 0, 0),
                    El(5, 3, W(3)),
                    El(5, 37, W(2, 2)),
                    El(5, 38, W(2)),
                    El(4, 1, W(10, 20, 30, 40, 50, 60)))));
                Assert.Equal(new[] { new Point(10, 20), new Point(30, 40), new Point(50, 60) }, line.Points.ToArray());
                Assert.Equal("#FFFF0000", Colour(line.Stroke));
                Assert.Equal(3, line.StrokeThickness);
                Assert.Equal(PenLineCap.Flat, line.StrokeDashCap);
                Assert.Equal(PenLineJoin.Miter, line.StrokeLineJoin);
                Assert.Equal(2, ((ScaleTransform)line.RenderTransform).ScaleX);
            });
        }

        [WpfFact]
        public void CircleIsSizedByItsRadiusAndFilledAndEdgedByTheAttributes()
        {
            Wpf.Run(() =>
            {
                var circle = (Ellipse)Assert.Single(new CGMParser().Parse(Cgm(
                    El(5, 30, W(1)),
                    El(5, 22, W(1)),
                    El(5, 23, 0, 0, 255),
                    El(5, 29, 0, 255, 0),
                    El(5, 28, W(4)),
                    El(4, 12, W(100, 100, 25)))));
                Assert.Equal(50, circle.Width);
                Assert.Equal(50, circle.Height);
                Assert.Equal("#FF0000FF", Colour(circle.Fill));
                Assert.Equal("#FF00FF00", Colour(circle.Stroke));
                Assert.Equal(4, circle.StrokeThickness);
            });
        }

        [WpfFact]
        public void WithEdgeVisibilityOffAClosedShapeHasNoEdge()
        {
            Wpf.Run(() =>
            {
                var circle = (Ellipse)Assert.Single(new CGMParser().Parse(Cgm(
                    El(5, 22, W(1)),
                    El(5, 29, 0, 255, 0),
                    El(4, 12, W(100, 100, 25)))));
                Assert.Equal(Brushes.Transparent, circle.Stroke);
            });
        }

        [WpfFact]
        public void AnOpenArcStaysOpenAndTakesTheLineColourWhileAClosedArcTakesTheEdgeColour()
        {
            Wpf.Run(() =>
            {
                var open = (Path)Assert.Single(new CGMParser().Parse(Cgm(
                    El(5, 4, 255, 0, 0), El(5, 29, 0, 255, 0), El(4, 15, W(50, 50, 60, 50, 50, 60, 10)))));
                Assert.False(((PathGeometry)open.Data).Figures[0].IsClosed);
                Assert.Equal("#FFFF0000", Colour(open.Stroke));

                var chord = (Path)Assert.Single(new CGMParser().Parse(Cgm(
                    El(5, 4, 255, 0, 0), El(5, 29, 0, 255, 0), El(4, 16, W(50, 50, 60, 50, 50, 60, 10, 1)))));
                Assert.True(((PathGeometry)chord.Data).Figures[0].IsClosed);
                Assert.Equal("#FF00FF00", Colour(chord.Stroke));
            });
        }

        [WpfFact]
        public void AnIndexedColourIsLookedUpInTheColourTableAfterItsStartIndex()
        {
            Wpf.Run(() =>
            {
                var circle = (Ellipse)Assert.Single(new CGMParser().Parse(Cgm(
                    El(2, 2, W(0)),
                    El(5, 34, W(0).Concat(new[] { 255, 0, 0, 0, 0, 0, 255, 0 }).ToArray()),
                    El(5, 22, W(1)),
                    El(5, 23, 0, 0, 1),
                    El(4, 12, W(100, 100, 25)))));
                Assert.Equal("#FF0000FF", Colour(circle.Fill));
            });
        }

        [WpfFact]
        public void TheIntegerPrecisionSizesTheColourPrecisionThatFollows()
        {
            Wpf.Run(() =>
            {
                var bytePrecision = (Polyline)Assert.Single(new CGMParser().Parse(Cgm(
                    El(1, 4, W(8)), El(1, 7, 8), El(5, 4, 255, 0, 0), El(4, 1, W(1, 2, 3, 4)))));
                Assert.Equal("#FFFF0000", Colour(bytePrecision.Stroke));

                var threeBytePrecision = (Polyline)Assert.Single(new CGMParser().Parse(Cgm(
                    El(1, 4, W(24)), El(1, 7, 0, 0, 16), El(5, 4, 0, 255, 255, 0, 0, 0), El(4, 1, W(1, 2, 3, 4)))));
                Assert.Equal("#FF00FF00", Colour(threeBytePrecision.Stroke));
            });
        }

        [WpfFact]
        public void AStringOfMoreThan254CharactersTakesItsLengthFromTheTwoBytesAfterTheMarker()
        {
            Wpf.Run(() =>
            {
                string longText = new string('a', 300);
                var shapes = new CGMParser().Parse(Cgm(
                    El(1, 13, Str("Arial")),
                    Long(4, 4, W(5, 6, 1).Concat(new[] { 255 }).Concat(W(300)).Concat(longText.Select(c => (int)c)).ToArray()),
                    El(4, 12, W(100, 100, 25))));
                Assert.Equal(2, shapes.Length);
                Assert.Equal(longText, ((TextBlock)shapes[0]).Text);
                Assert.IsType<Ellipse>(shapes[1]);
            });
        }

        [WpfFact]
        public void APartitionedElementEndsAfterItsLastPartition()
        {
            Wpf.Run(() => Assert.IsType<Ellipse>(new CGMParser().Parse(Cgm(
                Long(4, 1, W(1, 2, 3, 4), W(5, 6, 7)), El(4, 12, W(100, 100, 25)))).Last()));
        }

        [WpfFact]
        public void TextTakesItsStringColourHeightAndTheFontItsIndexNames()
        {
            Wpf.Run(() =>
            {
                var text = (TextBlock)Assert.Single(new CGMParser().Parse(Cgm(
                    El(1, 13, Str("Courier_New").Concat(Str("Arial")).ToArray()),
                    El(5, 14, 255, 255, 0),
                    El(5, 15, W(18)),
                    El(4, 4, W(5, 6, 1).Concat(Str("Hi")).ToArray()))));
                Assert.Equal("Hi", text.Text);
                Assert.Equal("#FFFFFF00", Colour(text.Foreground));
                Assert.Equal(18, text.FontSize);
                Assert.Equal("Courier New", text.FontFamily.Source);
            });
        }

        [WpfFact]
        public void AColourCutShortIsACorruptedBuffer()
        {
            Wpf.Run(() =>
            {
                var e = Assert.Throws<Exception>(() => new CGMParser().Parse(new byte[] { 0x50, 0x83, 255, 0 }));
                Assert.Equal("Corrupted CGM Buffer!", e.Message);
            });
        }

        [WpfFact]
        public void AnElementOfAnUnknownClassEndsTheAnnotation()
        {
            Wpf.Run(() => Assert.IsType<Ellipse>(Assert.Single(new CGMParser().Parse(Cgm(
                El(4, 12, W(1, 1, 1)), El(15, 1, W(0)), El(4, 12, W(2, 2, 2)))))));
        }
    }
}
