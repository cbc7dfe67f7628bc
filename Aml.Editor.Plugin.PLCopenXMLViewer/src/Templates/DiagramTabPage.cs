using System.Windows.Forms;
using POU;

namespace Templates
{
   /// <summary>
   /// The tab page of one pou, titled with its name.
   /// </summary>
   public class DiagramTabPage : TabPage
   {
      public DiagramTabPage(Pou pou)
         : base(pou.Name)
      {
         Pou = pou;
      }

      public Pou Pou { get; }
   }
}
