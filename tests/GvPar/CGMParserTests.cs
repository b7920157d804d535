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
        /// <summary>
        /// Class takes the top 4 bits, id the next 7 and the length the low 5, so lists must stay
        /// under 31 bytes. El(5, 4, r, g, b) gives the header 0x5083. An odd length is padded with
        /// one zero byte.
        /// </summary>
        static byte[] El(int cls, int id, params int[] bytes)
        {
            int header = (cls << 12) | (id << 5) | bytes.Length;
            var all = new[] { header >> 8, header & 0xff }.Concat(bytes).Select(b => (byte)b);
            return (bytes.Length % 2 == 1 ? all.Concat(new byte[1]) : all).ToArray();
        }

        static int[] W(params int[] words) { return words.SelectMany(w => new[] { w >> 8, w & 0xff }).ToArray(); }

        /// <summary>
        /// A length byte, then one byte per character.
        /// </summary>
        static int[] Str(string s) { return new[] { s.Length }.Concat(s.Select(c => (int)c)).ToArray(); }

        static byte[] Cgm(params byte[][] elements) { return elements.SelectMany(e => e).ToArray(); }

        static string Colour(object brush) { return ((SolidColorBrush)brush).Color.ToString(); }

        [WpfFact]
        public void PolylineTakesItsPointsAndTheLineColourWidthCapAndJoin()
        {
            Wpf.Run(() =>
            {
                // The attribute elements come before the polyline so that it takes them up.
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
                // The render transform carries a horizontal scale of 2.
                Assert.Equal(2, ((ScaleTransform)line.RenderTransform).ScaleX);
            });
        }

        [WpfFact]
        public void CircleIsSizedByItsRadiusAndFilledAndEdgedByTheAttributes()
        {
            Wpf.Run(() =>
            {
                var circle = (Ellipse)Assert.Single(new CGMParser().Parse(Cgm(
                    El(5, 22, W(1)),
                    El(5, 23, 0, 0, 255),
                    El(5, 29, 0, 255, 0),
                    El(5, 28, W(4)),
                    El(4, 12, W(100, 100, 25)))));
                // A radius of 25 gives a 50 by 50 ellipse.
                Assert.Equal(50, circle.Width);
                Assert.Equal(50, circle.Height);
                Assert.Equal("#FF0000FF", Colour(circle.Fill));
                Assert.Equal("#FF00FF00", Colour(circle.Stroke));
                Assert.Equal(4, circle.StrokeThickness);
            });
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
                // The first listed font is used, with its underscore turned back into a space.
                Assert.Equal("Courier New", text.FontFamily.Source);
            });
        }

        [WpfFact]
        public void AColourCutShortIsACorruptedBuffer()
        {
            Wpf.Run(() =>
            {
                // The header 0x5083 announces three colour bytes but only two follow.
                var e = Assert.Throws<Exception>(() => new CGMParser().Parse(new byte[] { 0x50, 0x83, 255, 0 }));
                Assert.Equal("Corrupted CGM Buffer!", e.Message);
            });
        }

        [WpfFact]
        public void AnElementOfAnUnknownClassEndsTheAnnotation()
        {
            // Class 15 stops parsing, so the second circle after it is never read.
            Wpf.Run(() => Assert.IsType<Ellipse>(Assert.Single(new CGMParser().Parse(Cgm(
                El(4, 12, W(1, 1, 1)), El(15, 1, W(0)), El(4, 12, W(2, 2, 2)))))));
        }
    }
}
