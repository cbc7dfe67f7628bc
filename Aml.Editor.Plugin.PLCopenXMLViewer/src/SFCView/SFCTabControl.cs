/*
 * Draws each pou's SFC body as a diagram. SFCTabControl, a single shared instance, fills one
 * scrolling tab for every pou with an SFC body, each holding an SFCDiagram. The diagram sizes
 * itself from the elements' document coordinates plus margins, then paints every element together
 * with its incoming connections in one pass. Connections are resolved by LocalId among the same
 * pou's elements.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aml.Engine.PLCopen;
using POU;
using Templates;

namespace SFCView
{
   /// <summary>
   /// The SFC view: a tab per pou whose body is SFC.
   /// </summary>
   public class SFCTabControl : TabControl
   {
      /// <summary>
      /// One shared instance that fills its parent.
      /// </summary>
      public static SFCTabControl Instance { get; } = new SFCTabControl { Dock = DockStyle.Fill };

      /// <summary>
      /// Clears and rebuilds the tabs from POUs.Instance, so it must run after the pous are loaded.
      /// Pous whose Sfc is null are skipped, because SFCDiagram reads Sfc without a null check.
      /// </summary>
      public void InitializeControls()
      {
         TabPages.Clear();
         foreach (var pou in POUs.Instance.Collection.Where(p => p.Sfc != null))
         {
            // The diagram has a fixed size, so AutoScroll lets a chart larger than the tab be
            // scrolled.
            var page = new DiagramTabPage(pou) { AutoScroll = true };
            page.Controls.Add(new SFCDiagram(pou));
            TabPages.Add(page);
         }
      }
   }

   /// <summary>
   /// Draws an SFC chart at the positions and sizes that the document gives its elements.
   /// </summary>
   public class SFCDiagram : Control
   {
      /// <summary>
      /// Gap shifts every element right and down from its document position; QualifierWidth is the
      /// width of the qualifier cell at the left of each action row.
      /// </summary>
      const int Gap = 20, QualifierWidth = 24;

      public SFCDiagram(Pou pou)
      {
         Pou = pou;
         BackColor = Color.White;
         DoubleBuffered = true;
         // Width is the furthest right element edge plus 200 for transition conditions written
         // beside the bar, plus Gap; height adds 2 * Gap, one for the shift and one as bottom
         // margin. An element at X 100 with width 40 gives 100 + 40 + 200 + 20 = 360. An empty
         // chart yields Gap by 2 * Gap.
         Size = new Size(pou.Sfc.Select(e => e.X + e.Width + 200).DefaultIfEmpty(0).Max() + Gap,
            pou.Sfc.Select(e => e.Y + e.Height).DefaultIfEmpty(0).Max() + 2 * Gap);
      }

      public Pou Pou { get; }

      static bool IsBranch(SfcElement e) => e.Kind.EndsWith("Divergence") || e.Kind.EndsWith("Convergence");

      /// <summary>
      /// The element's box in control coordinates, its document position shifted by Gap on both
      /// axes.
      /// </summary>
      static Rectangle Box(SfcElement e) => new Rectangle(e.X + Gap, e.Y + Gap, e.Width, e.Height);

      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint(e);
         var g = e.Graphics;
         var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
         // Each element's incoming connections are drawn just before the element, so a step's or
         // action row's white fill covers line ends inside its own box.
         foreach (var element in Pou.Sfc)
         {
            var r = Box(element);
            // Input ids that match no element of the chart are dropped rather than drawn.
            foreach (var source in element.Inputs.Select(id => Pou.Sfc.FirstOrDefault(s => s.LocalId == id)).Where(s => s != null))
               DrawConnection(g, Box(source), IsBranch(source), r, IsBranch(element), element.Kind == PLCopen_CLASSModel_TagNames.ACTIONBLOCK_TYPE);
            switch (element.Kind)
            {
               case PLCopen_CLASSModel_TagNames.STEP_TYPE:
                  g.FillRectangle(Brushes.White, r);
                  g.DrawRectangle(Pens.Black, r);
                  // An initial step gets a second frame 3 pixels inside the first.
                  if (element.IsInitial)
                     g.DrawRectangle(Pens.Black, Rectangle.Inflate(r, -3, -3));
                  g.DrawString(element.Name, Font, Brushes.Black, r, format);
                  break;
               case PLCopen_CLASSModel_TagNames.TRANSITION_TYPE:
                  // The transition is a 4-pixel bar across the vertical middle of its box, with
                  // its condition written to the right of the box.
                  g.FillRectangle(Brushes.Black, r.X, r.Y + r.Height / 2 - 2, r.Width, 4);
                  g.DrawString(element.Condition, Font, Brushes.Black, r.Right + 6, r.Y + r.Height / 2 - Font.Height / 2);
                  break;
               case PLCopen_CLASSModel_TagNames.SELECTION_DIVERGENCE_TYPE:
               case PLCopen_CLASSModel_TagNames.SELECTION_CONVERGENCE_TYPE:
                  g.DrawLine(Pens.Black, r.X, r.Y, r.Right, r.Y);
                  break;
               case PLCopen_CLASSModel_TagNames.SIMULTANEOUS_DIVERGENCE_TYPE:
               case PLCopen_CLASSModel_TagNames.SIMULTANEOUS_CONVERGENCE_TYPE:
                  g.DrawLine(Pens.Black, r.X, r.Y, r.Right, r.Y);
                  g.DrawLine(Pens.Black, r.X, r.Y + 3, r.Right, r.Y + 3);
                  break;
               case PLCopen_CLASSModel_TagNames.ACTIONBLOCK_TYPE:
                  // Rows share the height by integer division, so height 50 with 3 actions gives
                  // rows of 16 and leaves 2 pixels unused; a block with no actions draws no rows.
                  int rowHeight = element.Actions.Count == 0 ? r.Height : r.Height / element.Actions.Count;
                  for (int i = 0; i < element.Actions.Count; i++)
                  {
                     var row = new Rectangle(r.X, r.Y + i * rowHeight, r.Width, rowHeight);
                     var qualifier = new Rectangle(row.X, row.Y, QualifierWidth, row.Height);
                     g.FillRectangle(Brushes.White, row);
                     g.DrawRectangle(Pens.Black, row);
                     g.DrawRectangle(Pens.Black, qualifier);
                     g.DrawString(element.Actions[i].Qualifier, Font, Brushes.Black, qualifier, format);
                     g.DrawString(element.Actions[i].Name, Font, Brushes.Black, new Rectangle(qualifier.Right, row.Y, row.Width - QualifierWidth, row.Height), format);
                  }
                  break;
            }
         }
      }

      /// <summary>
      /// A line from the bottom of the source to the top of the target, at the narrow one's centre
      /// where one side is a divergence or convergence; an action block hangs at its step's side.
      /// </summary>
      static void DrawConnection(Graphics g, Rectangle source, bool sourceIsBranch, Rectangle target, bool targetIsBranch, bool toActionBlock)
      {
         // An action block is joined from the middle of its step's right edge to the middle of its
         // own left edge, with no elbow.
         if (toActionBlock)
         {
            g.DrawLine(Pens.Black, source.Right, source.Y + source.Height / 2, target.X, target.Y + target.Height / 2);
            return;
         }
         // Both ends start at their box's horizontal centre; a branch end takes the other end's
         // centre, so the line meets a wide branch bar straight above or below the narrow element.
         int sx = source.X + source.Width / 2, tx = target.X + target.Width / 2;
         if (sourceIsBranch) sx = tx;
         if (targetIsBranch) tx = sx;
         // A branch source starts 3 pixels lower, at the second line of a simultaneous branch. The
         // path runs down to the midpoint between the two boxes, across, then down into the
         // target's top.
         int sy = source.Bottom + (sourceIsBranch ? 3 : 0), mid = (sy + target.Y) / 2;
         g.DrawLines(Pens.Black, new[] { new Point(sx, sy), new Point(sx, mid), new Point(tx, mid), new Point(tx, target.Y) });
      }
   }
}
