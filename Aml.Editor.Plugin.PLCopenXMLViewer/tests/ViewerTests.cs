/*
 * Loads PLCopen XML into the shared POU collection with LogicViewerUtils.InitializePOUCollection,
 * then builds the Gantt, impulse, SFC, text and table views over it and checks what they show. The
 * views read POUs.Instance, so each view test loads a document before it touches a view. Document
 * and Sfc supply the input, and Paint makes a control draw itself so its painting code runs. The
 * remaining tests check time literals, the step schedule with set and reset actions, and plug-in
 * activation.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Aml.Editor.Plugin.Contracts;
using Aml.Editor.Plugin.PLCopenXMLViewer;
using Aml.Editor.Plugin.PLCopenXMLViewer.View;
using POU;
using Xunit;

namespace Aml.Editor.Plugin.PLCopenXMLViewer.Tests
{
   // The views share one POU collection, so these tests run one after another.
   public class ViewerTests
   {
      /// <summary>
      /// With no argument, reads Sample.xml from the test output directory; otherwise parses the
      /// given string.
      /// </summary>
      static XmlDocument Document(string xml = null)
      {
         var document = new XmlDocument();
         if (xml == null) document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.xml"));
         else document.LoadXml(xml);
         return document;
      }

      /// <summary>
      /// Wraps the given SFC elements in a one-pou project whose program is named Chart and has no
      /// interface element, so that pou ends up with no variables.
      /// </summary>
      static string Sfc(string elements) =>
         "<project><types><pous><pou name='Chart' pouType='program'><body><SFC>" + elements + "</SFC></body></pou></pous></types></project>";

      /// <summary>
      /// Gives the control a known 600x400 size and then draws it into a bitmap, which the using
      /// block disposes; the test checks only that drawing finishes without throwing.
      /// </summary>
      static void Paint(Control control)
      {
         control.Size = new Size(600, 400);
         using (var bitmap = new Bitmap(600, 400))
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, 600, 400));
      }

      [Fact]
      public void DocumentIsShownInFiveViews()
      {
         LogicViewerUtils.InitializePOUCollection(Document());
         var pous = POUs.Instance.Collection;
         // The POUs come in document order: Counter first, then Batch.
         Assert.Equal(new[] { "Counter", "Batch" }, pous.Select(p => p.Name));
         Assert.Equal("ST", pous[0].Language);
         // Variable groups keep declaration order, and variable 1 of Counter is an INT with
         // initial value 0.
         Assert.Equal(new[] { "input", "output", "local" }, pous[0].Variables.Select(v => v.Group));
         Assert.Equal("INT", pous[0].Variables[1].Type);
         Assert.Equal("0", pous[0].Variables[1].InitialValue);

         var gantt = GanttView.GanttTabControl.Instance;
         // The tab control is a single instance that keeps pages from earlier loads, so it is
         // cleared before one page per POU is added.
         gantt.Controls.Clear();
         foreach (var pou in pous)
         {
            var page = new Templates.DiagramTabPage(pou);
            gantt.Controls.Add(page);
            page.Controls.Add(new GanttView.GanttView(pou));
         }
         var batch = (GanttView.GanttView)gantt.TabPages[1].Controls[0];
         // Each tuple is the (start, end) of a row's first span, and the int pairs widen to
         // double; for Batch the rows run 0–1, 1–3, 1–91 and 91–92.
         Assert.Equal(new[] { (0.0, 1.0), (1, 3), (1, 91), (91, 92) }, batch.Rows.Select(r => r.Spans[0]));
         Paint(batch);
         Paint(gantt.TabPages[0].Controls[0]);

         ImpulseView.ImpulseTabControl.Instance.Load();
         // Tab 1 is the second page; its rows are labelled by signal, and Valve has one span from
         // 1 to 91.
         var impulse = (Templates.TimeAxisChart)ImpulseView.ImpulseTabControl.Instance.TabPages[1].Controls[0];
         Assert.Equal(new[] { "Lamp", "Valve", "Heater" }, impulse.Rows.Select(r => r.Label));
         Assert.Equal((1.0, 91.0), impulse.Rows[1].Spans.Single());
         Paint(impulse);

         SFCView.SFCTabControl.Instance.InitializeControls();
         // Only Batch gets an SFC tab; Counter, whose language is ST, gets none.
         Assert.Equal(new[] { "Batch" }, SFCView.SFCTabControl.Instance.TabPages.Cast<TabPage>().Select(p => p.Text));
         Paint(SFCView.SFCTabControl.Instance.TabPages[0].Controls[0]);

         var tree = TextView.TextView.Instance.TextViewTree;
         tree.Rebuild();
         // Under a POU node, Nodes[0].Nodes[0] is the first variable of its first group, shown as
         // "name : type", and Nodes[3] is the body node named by its language.
         var counter = tree.Nodes[0];
         Assert.Equal("Enable : BOOL", counter.Nodes[0].Nodes[0].Text);
         Assert.Equal("ST", counter.Nodes[3].Text);
         Assert.Equal(4, counter.Nodes[3].Nodes.Count);

         TableView.TableViewTabControl.Instance.Load();
         var grid = (DataGridView)TableView.TableViewTabControl.Instance.TabPages[0].Controls[0];
         Assert.Equal(3, grid.Rows.Count);
         // Cell 4 of the first row holds the text "counts while set".
         Assert.Equal("counts while set", grid.Rows[0].Cells[4].Value);
      }

      [Fact]
      public void SecondLoadReplacesPousAndPouWithoutInterfaceHasNoVariables()
      {
         LogicViewerUtils.InitializePOUCollection(Document());
         // The second load must replace the first, so Single finds only the Chart POU from the SFC
         // document.
         LogicViewerUtils.InitializePOUCollection(Document(Sfc("<step localId='1' name='Only'/>")));
         var pou = POUs.Instance.Collection.Single();
         Assert.Equal("Chart", pou.Name);
         Assert.Empty(pou.Variables);
         TableView.TableViewTabControl.Instance.Load();
         // The table view is rebuilt from the current collection, so it gets one tab, not one per
         // POU of the earlier load.
         Assert.Single(TableView.TableViewTabControl.Instance.TabPages);
      }

      [Fact]
      public void TimeLiterals()
      {
         // Parsing needs a T# or TIME# prefix in any case and accepts h, m, s and ms parts, with
         // an underscore between parts and a fractional value. For example, "t#1s_500ms" gives 1.5
         // s; a missing prefix or an unknown unit such as x gives null.
         Assert.Equal(TimeSpan.FromSeconds(2), Schedule.ParseTime("T#2s"));
         Assert.Equal(TimeSpan.FromSeconds(90), Schedule.ParseTime("TIME#1m30s"));
         Assert.Equal(TimeSpan.FromMilliseconds(1500), Schedule.ParseTime("t#1s_500ms"));
         Assert.Equal(TimeSpan.FromHours(1.5), Schedule.ParseTime("T#1.5h"));
         Assert.Null(Schedule.ParseTime("2s"));
         Assert.Null(Schedule.ParseTime("T#2x"));
      }

      [Fact]
      public void SetIsHeldUntilResetAndUnknownConnectionIsLeftOut()
      {
         // A is the initial step and sets M, B follows A and also names the unknown id 99, C
         // follows B, and C resets M.
         LogicViewerUtils.InitializePOUCollection(Document(Sfc(
            "<step localId='1' name='A' initialStep='true'/>" +
            "<actionBlock localId='2'><connectionPointIn><connection refLocalId='1'/></connectionPointIn><action qualifier='S'><reference name='M'/></action></actionBlock>" +
            "<step localId='3' name='B'><connectionPointIn><connection refLocalId='1'/><connection refLocalId='99'/></connectionPointIn></step>" +
            "<step localId='4' name='C'><connectionPointIn><connection refLocalId='3'/></connectionPointIn></step>" +
            "<actionBlock localId='5'><connectionPointIn><connection refLocalId='4'/></connectionPointIn><action qualifier='R'><reference name='M'/></action></actionBlock>")));
         var pou = POUs.Instance.Collection.Single();
         // The steps start at 0, 1 and 2, so the connection to 99 is dropped and B still follows
         // A.
         Assert.Equal(new[] { 0.0, 1, 2 }, Schedule.Of(pou).Select(t => t.Start));
         // M stays on from the set at A (time 0) until the reset at C (time 2).
         Assert.Equal((0.0, 2.0), ImpulseView.ImpulseTabControl.Signals(pou).Single().Spans.Single());
      }

      [Fact]
      public void ActivateAndTerminateAlternate()
      {
         var plugin = new PLCopenXMLViewerPlugIn();
         int activated = 0, terminated = 0;
         plugin.PluginActivated += (s, e) => activated++;
         plugin.PluginTerminated += (s, e) => terminated++;
         // A Terminate while inactive and a second Activate while active raise no event, so each
         // event fires once.
         plugin.ExecuteCommand(PluginCommandsEnum.Terminate, null);
         plugin.ExecuteCommand(PluginCommandsEnum.Activate, null);
         plugin.ExecuteCommand(PluginCommandsEnum.Activate, null);
         Assert.True(plugin.IsActive);
         plugin.ExecuteCommand(PluginCommandsEnum.Terminate, null);
         Assert.False(plugin.IsActive);
         Assert.Equal((1, 1), (activated, terminated));
      }
   }
}
