/*
 * Maps CGM enum values to WPF drawing settings: line caps, dash patterns and tiled hatch fill
 * brushes. Each lookup uses the enum's integer value minus one as a table index and falls back to
 * the first entry past the table's end. The hatch table is filled once by the static constructor;
 * GetHatch hands out clones and GetColoredHatch rebuilds a clone's tile with a requested stroke
 * colour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    /// <summary> A class that possesses neat extensions to the CGMCapTypes enum which add the convert functions.</summary>
    public static class CGMCapTypeExtension
    {
        /// <summary> A function which is used to get the corresponding WPF <see cref="PenLineCap"/> PenLineCap.</summary>
        /// <returns>Returns the corresponding WPF <see cref="PenLineCap"/> PenLineCap.</returns>
        public static PenLineCap GetLineCap(this CGMCapTypes ct)
        {
            // The enum value minus one is the index, so a value of 3 reads caps[2], which is
            // Round, and a value such as 6, past the end, yields caps[0], Flat.
            int t = (int)ct - 1;
            if (t < caps.Length)
                return caps[t];
            return caps[0];
        }

        /// <summary>
        /// Entries one and two are both Flat, so values 1 and 2 draw the same cap.
        /// </summary>
        private static PenLineCap[] caps = { PenLineCap.Flat, PenLineCap.Flat, PenLineCap.Round, PenLineCap.Square, PenLineCap.Triangle };
    }

    /// <summary> A class that possesses neat extensions to the CGMLineStyles enum which add the convert functions.</summary>
    static class CGMLineStyleExtension
    {
        /// <summary> A function which is used to get the corresponing <see cref="DoubleCollection"/> DoubleCollection to be applied with the dashes on a <see cref="Pen"/>.</summary>
        /// <returns>Returns the corresponing <see cref="DoubleCollection"/> DoubleCollection to be applied with the dashes on a <see cref="Pen"/>.</returns>
        public static DoubleCollection GetStrokeCollection(this CGMLineStyles ls)
        {
            // Same lookup as for caps: a value of 2 reads dashes[1], the pattern {5,5}.
            int t = (int)ls - 1;
            if (t < dashes.Length)
                return dashes[t];
            return dashes[0];
        }
        /// <summary>
        /// Pen dash arrays count in multiples of the pen thickness, so {5,5} draws a dash and a gap
        /// each five thicknesses long. These collections are returned without copying, so every
        /// caller shares one instance.
        /// </summary>
        private static readonly DoubleCollection[] dashes = { new DoubleCollection(new double[] { 0 }), new DoubleCollection(new double[] { 5, 5 }), new DoubleCollection(new double[] { 1, 5 }), new DoubleCollection(new double[] { 5, 5, 1, 5 }), new DoubleCollection(new double[] { 5, 5, 1, 5, 1, 5 }) };
    }

    /// <summary> A class that possesses neat extensions to the CGMHatchStyles enum which add the convert functions.</summary>
    static class CGMHatchStyleExtension
    {
        /// <summary> A function which is used to get the corresponding <see cref="VisualBrush"/>.</summary>
        /// <returns>Returns the corresponding <see cref="VisualBrush"/> to be applied in as a fill brush on any <see cref="Shape"/>.</returns>
        public static VisualBrush GetHatch(this CGMHatchStyles hs)
        {
            int t = (int)hs - 1;
            // Clones are returned so a caller can change its brush without altering the cached
            // one.
            if (t < brushes.Length)
                return brushes[t].Clone();
            return brushes[0].Clone();
        }

        /// <summary>
        /// Relies on the static constructor's canvas layout: a backing Rectangle as child 0 and
        /// Paths after it.
        /// </summary>
        public static VisualBrush GetColoredHatch(this CGMHatchStyles hs, Color c)
        {
            VisualBrush nb = GetHatch(hs);
            var canvas = nb.Visual as Canvas;
            var backing = canvas.Children[0] as Rectangle;
            // A new canvas is built and the cached canvas is only read, so the table's children
            // stay unchanged.
            var copy = new Canvas();
            copy.Children.Add(new Rectangle { Width = backing.Width, Height = backing.Height, Fill = backing.Fill });
            // Starting at 1 skips the backing rectangle; each path keeps its geometry and
            // thickness and gets a stroke of colour c.
            for (int i = 1; i < canvas.Children.Count; i++)
            {
                var path = canvas.Children[i] as Path;
                copy.Children.Add(new Path { Data = path.Data, StrokeThickness = path.StrokeThickness, Stroke = new SolidColorBrush(c) });
            }
            nb.Visual = copy;
            return nb;
        }

        /// <summary>
        /// Six brushes, one per hatch style; each canvas starts empty until the static constructor
        /// fills it.
        /// </summary>
        private static readonly VisualBrush[] brushes = new VisualBrush[]
        {
            #region Implementation of Hatches
            new VisualBrush(new Canvas()),
            new VisualBrush(new Canvas()),
            new VisualBrush(new Canvas()),
            new VisualBrush(new Canvas()),
            new VisualBrush(new Canvas()),
            new VisualBrush(new Canvas())
            #endregion
        };

        static CGMHatchStyleExtension()
        {
            #region Implementation of Hatches
            // Walks hatch styles from CGM_HATCH_HORIZONTAL up to integer value 6; the style with
            // value v fills brushes[v - 1].
            for (CGMHatchStyles i = CGMHatchStyles.CGM_HATCH_HORIZONTAL; (int)i <= 6; i++)
            {
                var brush = brushes[(int)i - 1];
                var canvas = brush.Visual as Canvas;

                var rectangle = new Rectangle();

                // With Viewport and Viewbox both 10 by 10 in absolute units, one tile maps to ten
                // units at 1:1 scale and repeats over the filled area.
                brush.Viewport = new Rect(0, 0, 10, 10);
                brush.Viewbox = new Rect(0, 0, 10, 10);
                brush.TileMode = TileMode.Tile;
                brush.ViewportUnits = BrushMappingMode.Absolute;
                brush.ViewboxUnits = BrushMappingMode.Absolute;

                rectangle.Width = rectangle.Height = 10;
                rectangle.Fill = Brushes.Transparent;
                canvas.Children.Add(rectangle);

                var path = new Path();
                PathFigure pf = null;
                PathGeometry pg = new PathGeometry();
                PathFigureCollection coll = new PathFigureCollection();
                pg.Figures = coll;
                path.Data = pg;
                // No Stroke is set here; GetColoredHatch assigns one.
                path.StrokeThickness = 1;

                // Each figure is one open line segment, since the last argument leaves it
                // unclosed.
                switch (i)
                {
                    case CGMHatchStyles.CGM_HATCH_HORIZONTAL:
                        pf = new PathFigure(new Point(0, 4), new PathSegment[] { new LineSegment(new Point(9, 4), true) }, false);
                        coll.Add(pf);
                        break;
                    case CGMHatchStyles.CGM_HATCH_VERTICAL:
                        pf = new PathFigure(new Point(4, 0), new PathSegment[] { new LineSegment(new Point(4, 9), true) }, false);
                        coll.Add(pf);
                        break;
                    // Besides the main diagonal from (0,9) to (9,0), two short segments sit at the
                    // top-left and bottom-right corners, reaching one unit outside the tile.
                    case CGMHatchStyles.CGM_HATCH_POS_SLOPE:
                        pf = new PathFigure(new Point(0, 9), new PathSegment[] { new LineSegment(new Point(9, 0), true) }, false);
                        coll.Add(pf);
                        pf = new PathFigure(new Point(0, -1), new PathSegment[] { new LineSegment(new Point(-1, 0), true) }, false);
                        coll.Add(pf);
                        pf = new PathFigure(new Point(9, 10), new PathSegment[] { new LineSegment(new Point(10, 9), true) }, false);
                        coll.Add(pf);
                        break;
                    // The main line runs from (-1,-1) to (10,10), past both tile corners, with
                    // short segments at the other two corners.
                    case CGMHatchStyles.CGM_HATCH_NEG_SLOPE:
                        pf = new PathFigure(new Point(-1, -1), new PathSegment[] { new LineSegment(new Point(10, 10), true) }, false);
                        coll.Add(pf);
                        pf = new PathFigure(new Point(9, -1), new PathSegment[] { new LineSegment(new Point(10, 0), true) }, false);
                        coll.Add(pf);
                        pf = new PathFigure(new Point(0, 10), new PathSegment[] { new LineSegment(new Point(-1, 9), true) }, false);
                        coll.Add(pf);
                        break;
                    // Combines the line at y=4 and the line at x=4 of the first two styles.
                    case CGMHatchStyles.CGM_HATCH_HORIZ_VERT_CROSS:
                        pf = new PathFigure(new Point(0, 4), new PathSegment[] { new LineSegment(new Point(9, 4), true) }, false);
                        coll.Add(pf);
                        pf = new PathFigure(new Point(4, 0), new PathSegment[] { new LineSegment(new Point(4, 9), true) }, false);
                        coll.Add(pf);
                        break;
                    case CGMHatchStyles.CGM_HATCH_DIAGONAL_CROSS:
                        pf = new PathFigure(new Point(0, 9), new PathSegment[] { new LineSegment(new Point(9, 0), true) }, false);
                        coll.Add(pf);
                        pf = new PathFigure(new Point(0, 0), new PathSegment[] { new LineSegment(new Point(9, 9), true) }, false);
                        coll.Add(pf);
                        break;
                }
                // The path is added after the rectangle, the order GetColoredHatch assumes.
                canvas.Children.Add(path);
            }
            #endregion
        }
    }
}
