using System.Collections.Generic;
using System.Linq;
using POU;
using Templates;

namespace GanttView
{
   /// <summary>
   /// The Gantt chart of one pou: a row per step with a bar from its start to its end.
   /// </summary>
   public class GanttView : TimeAxisChart
   {
      public GanttView(Pou pou)
         : base(pou, Schedule.Of(pou).Select(t => (t.Step.Name, new List<(double, double)> { (t.Start, t.End) })).ToList(), false)
      {
      }
   }
}
