using System.Linq;
using System.Windows.Forms;
using POU;

namespace TextView
{
   /// <summary>
   /// The Text view: a tree of the pous.
   /// </summary>
   public class TextView : UserControl
   {
      public static TextView Instance { get; } = new TextView();

      TextView()
      {
         Dock = DockStyle.Fill;
         TextViewTree = new TextViewTree { Dock = DockStyle.Fill };
         Controls.Add(TextViewTree);
      }

      public TextViewTree TextViewTree { get; }
   }

   /// <summary>
   /// Under each pou its variables by group as "name : type", and its body's language with the ST
   /// or IL text lines.
   /// </summary>
   public class TextViewTree : TreeView
   {
      public void Rebuild()
      {
         BeginUpdate();
         Nodes.Clear();
         foreach (var pou in POUs.Instance.Collection)
         {
            var pouNode = Nodes.Add(pou.Name + " (" + pou.PouType + ")");
            foreach (var group in pou.Variables.GroupBy(v => v.Group))
               pouNode.Nodes.Add(group.Key).Nodes.AddRange(group.Select(v => new TreeNode(v.Name + " : " + v.Type)).ToArray());
            if (pou.Language == null)
               continue;
            var languageNode = pouNode.Nodes.Add(pou.Language);
            foreach (string line in (pou.Text ?? "").Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Trim().Length > 0))
               languageNode.Nodes.Add(line);
         }
         EndUpdate();
      }
   }
}
