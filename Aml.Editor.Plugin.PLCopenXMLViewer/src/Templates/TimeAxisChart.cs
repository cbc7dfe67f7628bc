/*
 * Draws rows of time spans against one seconds axis scaled to the control's width. Each row is a
 * label and its spans, drawn as filled bars, or, when Signal is set, as a line that sits low
 * between spans and rises high over them. The control repaints on every resize because the scale
 * depends on Width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using POU;

namespace Templates
{
   /// <summary>
   /// Rows of time spans on one time axis with its scale: bars for the Gantt view, a signal that is
   /// high over the spans for the Impulse view. A pou with no SFC body shows that it has none.
   /// </summary>
   public class TimeAxisChart : Control
   {
      /// <summary>
      /// LabelWidth reserves the left column for row labels; each row is RowHeight tall below an
      /// axis band of AxisHeight, all inside a Gap margin.
      /// </summary>
      const int LabelWidth = 120, RowHeight = 28, AxisHeight = 30, Gap = 10;

      public TimeAxisChart(Pou pou, List<(string Label, List<(double Start, double End)> Spans)> rows, bool signal)
      {
         HasSfc = pou.Sfc != null;
         Rows = rows;
         Signal = signal;
         Dock = DockStyle.Fill;
         BackColor = Color.White;
         DoubleBuffered = true;
      }

      public List<(string Label, List<(double Start, double End)> Spans)> Rows { get; }

      public bool Signal { get; }

      public bool HasSfc { get; }

      /// <summary>
      /// The end of the time axis in seconds: the end of the latest span.
      /// </summary>
      public double Total => Rows.SelectMany(r => r.Spans).Select(s => s.End).DefaultIfEmpty(0).Max();

      protected override void OnResize(EventArgs e)
      {
         base.OnResize(e);
         Invalidate();
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint(e);
         var g = e.Graphics;
         if (Rows.Count == 0)
         {
            g.DrawString(HasSfc ? "Nothing to show." : "This pou has no SFC body.", Font, Brushes.Black, Gap, Gap);
            return;
         }
         // Clamping total to at least 1 avoids a division by zero and gives a one-second axis when
         // every span ends at 0.
         double total = Math.Max(Total, 1);
         float width = Math.Max(Width - LabelWidth - 2 * Gap, 1);
         float X(double t) => LabelWidth + Gap + (float)(t / total * width);
         float axisY = Gap + AxisHeight - 10;
         g.DrawLine(Pens.Black, X(0), axisY, X(total), axisY);
         // The tick is the largest power of ten not above total, halved when fewer than four ticks
         // would result. Total 7 gives 1 s ticks; total 3 gives 1, halved to 0.5.
         double tick = Math.Pow(10, Math.Floor(Math.Log10(total)));
         if (total / tick < 4) tick /= 2;
         // The 1e-9 slack keeps the last tick when repeated additions fall just past total.
         for (double t = 0; t <= total + 1e-9; t += tick)
         {
            g.DrawLine(Pens.Black, X(t), axisY - 4, X(t), axisY + 4);
            g.DrawString(t + " s", Font, Brushes.Black, X(t) - 8, Gap - 4);
         }
         for (int i = 0; i < Rows.Count; i++)
         {
            float top = Gap + AxisHeight + i * RowHeight;
            g.DrawString(Rows[i].Label, Font, Brushes.Black, Gap, top + 6);
            float low = top + RowHeight - 6, high = top + 6;
            float x = X(0);
            // Spans are drawn in start order, and x holds where the previous high span ended, so
            // the low line joins them left to right.
            foreach (var span in Rows[i].Spans.OrderBy(s => s.Start))
            {
               if (Signal)
               {
                  g.DrawLine(Pens.Blue, x, low, X(span.Start), low);
                  g.DrawLines(Pens.Blue, new[] { new PointF(X(span.Start), low), new PointF(X(span.Start), high), new PointF(X(span.End), high), new PointF(X(span.End), low) });
                  x = X(span.End);
               }
               else
               {
                  g.FillRectangle(Brushes.SteelBlue, X(span.Start), high, Math.Max(X(span.End) - X(span.Start), 1), low - high);
               }
            }
            // After the last span the signal stays low to the end of the axis.
            if (Signal)
               g.DrawLine(Pens.Blue, x, low, X(total), low);
         }
      }
   }
}
