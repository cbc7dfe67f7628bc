using System.Windows.Forms;

namespace GanttView
{
   /// <summary>
   /// The tabs of the Gantt view, one per pou.
   /// </summary>
   public class GanttTabControl : TabControl
   {
      public static GanttTabControl Instance { get; } = new GanttTabControl { Dock = DockStyle.Fill };
   }
}
