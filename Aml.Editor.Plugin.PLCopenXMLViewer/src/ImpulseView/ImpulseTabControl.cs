using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Aml.Engine.PLCopen;
using POU;
using Templates;

namespace ImpulseView
{
   /// <summary>
   /// The tabs of the Impulse view: per pou, a row for each variable that its actions name, high
   /// over the steps whose actions set it.
   /// </summary>
   public class ImpulseTabControl : TabControl
   {
      public static ImpulseTabControl Instance { get; } = new ImpulseTabControl { Dock = DockStyle.Fill };

      public void Load()
      {
         TabPages.Clear();
         foreach (var pou in POUs.Instance.Collection)
         {
            var page = new DiagramTabPage(pou);
            page.Controls.Add(new TimeAxisChart(pou, Signals(pou), true));
            TabPages.Add(page);
         }
      }

      /// <summary>
      /// N, D, L and P hold a variable high during their step; S holds it from its step until the
      /// start of a later step that resets it with R, or to the end.
      /// </summary>
      public static List<(string Label, List<(double Start, double End)> Spans)> Signals(Pou pou)
      {
         var timings = Schedule.Of(pou);
         var actions = timings.SelectMany(t => Schedule.ActionBlocks(pou.Sfc, t.Step).SelectMany(b => b.Actions).Select(a => (Timing: t, Action: a)))
            .Where(x => x.Action.Name != null).ToList();
         double end = timings.Select(t => t.End).DefaultIfEmpty(0).Max();
         var rows = new List<(string, List<(double, double)>)>();
         foreach (string name in actions.Select(x => x.Action.Name).Distinct())
         {
            var spans = new List<(double, double)>();
            foreach (var (timing, action) in actions.Where(x => x.Action.Name == name))
            {
               switch (action.Qualifier)
               {
                  case "N": case "D": case "L": case "P":
                     spans.Add((timing.Start, timing.End));
                     break;
                  case "S":
                     double reset = actions.Where(x => x.Action.Name == name && x.Action.Qualifier == "R" && x.Timing.Start >= timing.Start)
                        .Select(x => x.Timing.Start).DefaultIfEmpty(end).Min();
                     spans.Add((timing.Start, reset));
                     break;
               }
            }
            rows.Add((name, spans));
         }
         return rows;
      }
   }
}
