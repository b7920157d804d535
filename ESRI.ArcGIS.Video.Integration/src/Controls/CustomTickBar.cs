/*
 * Draws custom tick marks for a slider's tick bar in place of the default ones, as 1-by-6 dark
 * gray rectangles. Each tick is placed in proportion to its value over Maximum and nudged toward
 * the middle by a few pixels depending on how far out it lies.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    //http://stackoverflow.com/questions/3282088/how-do-i-change-the-frequency-of-the-tick-marks-displayed-on-a-slider-control-wh
    public class CustomTickBar : TickBar
    {
        /// <summary>
        /// Does not call the base OnRender, so only these rectangles are drawn. If Ticks is null or
        /// empty, nothing is drawn at all.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            Size size = new Size(this.ActualWidth, this.ActualHeight);

            if (this.Ticks == null || this.Ticks.Count() == 0)
                return;

            double tick, pos;
            int offset;

            foreach (double d in this.Ticks)
            {
                tick = (double)d;
                offset = 0;
                // Ticks in the outer quarters shift 5 pixels inward, and ticks between 25–48% or
                // 52–75% shift 2 pixels inward. Ticks that fall in none of the bands, such as
                // those between 48% and 52%, stay unshifted.
                if (tick < 0.25 * this.Maximum)
                {
                    offset = 5;
                }
                else if (tick > 0.25 * this.Maximum && tick < 0.48 * this.Maximum)
                {
                    offset = 2;
                }
                else if (tick > 0.52 * this.Maximum && tick < 0.75 * this.Maximum)
                {
                    offset = -2;
                }
                else if (tick > 0.75 * this.Maximum)
                {
                    offset = -5;
                }

                // Scales the value to a pixel position; with Maximum 100 and width 200, tick 10
                // gets pos 20 plus offset 5, so it is drawn at x=25.
                pos = tick * (size.Width / this.Maximum);

                dc.DrawRectangle(new SolidColorBrush(System.Windows.Media.Colors.DarkGray), new Pen(new SolidColorBrush(System.Windows.Media.Colors.Black), 0.0),
                     new Rect(new Point(pos + offset, 0), new Size(1, 6)));
            }
        }
    }
}
