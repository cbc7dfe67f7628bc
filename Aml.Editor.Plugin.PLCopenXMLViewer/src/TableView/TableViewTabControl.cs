/*
 * Fills the shared table tab control with one read-only grid per pou, listing each variable's
 * name, group, type, initial value and documentation in interface order. Load clears the existing
 * tabs first, so calling it again rebuilds them from POUs.Instance.
 */
using System.Windows.Forms;
using POU;
using Templates;

namespace TableView
{
   /// <summary>
   /// The table view: a tab per pou with a grid of its variables.
   /// </summary>
   public class TableViewTabControl : TabControl
   {
      public static TableViewTabControl Instance { get; } = new TableViewTabControl { Dock = DockStyle.Fill };

      public void Load()
      {
         TabPages.Clear();
         foreach (var pou in POUs.Instance.Collection)
         {
            // AllowUserToAddRows is false so no empty new-row line appears, and Fill spreads the
            // five columns over the grid's width.
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            grid.Columns.Add("Name", "Name");
            grid.Columns.Add("Group", "Group");
            grid.Columns.Add("Type", "Type");
            grid.Columns.Add("InitialValue", "Initial value");
            grid.Columns.Add("Documentation", "Documentation");
            foreach (var variable in pou.Variables)
               grid.Rows.Add(variable.Name, variable.Group, variable.Type, variable.InitialValue, variable.Documentation);
            var page = new DiagramTabPage(pou);
            page.Controls.Add(grid);
            TabPages.Add(page);
         }
      }
   }
}
