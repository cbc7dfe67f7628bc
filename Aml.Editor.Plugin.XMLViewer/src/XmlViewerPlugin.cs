/*
 * Builds the XML viewer's WPF control in its constructor. The view model supplies the text
 * document shown in the editor and the command bindings for the routed Copy, Undo and Redo.
 * Operations lists the toolbar entries (Clean, a separator, then Copy, Undo and Redo), each with
 * the editor as its parameter, and the toolbar is built from that list in the same order. Later
 * calls from the editor swap the document text: a new file clears it, and a selected object shows
 * its node's string form.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using Aml.Editor.Plugin.Contracts;
using Aml.Editor.Plugin.WPFBase;
using Aml.Editor.Plugin.XMLViewer.Commands;
using Aml.Editor.Plugin.XMLViewer.ViewModels;
using Aml.Engine.CAEX;
using ICSharpCode.AvalonEdit;

namespace Aml.Editor.Plugin.XMLViewer
{
    /// <summary>
    /// The XML viewer plug-in: shows the XML of the object selected in the editor in a text editor
    /// with Clean, Copy, Undo and Redo.
    /// </summary>
    [ExportMetadata("Author", "Example Viewer Team")]
    [ExportMetadata("DisplayName", "XML-Viewer")]
    [ExportMetadata("Description", "Shows the XML of the selected AutomationML object.")]
    [Export(typeof(IAMLEditorView))]
    public class XmlViewerPlugin : PluginControlBase
    {
        public XmlViewerPlugin()
        {
            DisplayName = "XML-Viewer";
            ViewModel = new XmlTextEditorViewModel();
            // The editor shares the view model's document, so setting its Text elsewhere changes
            // what the editor shows.
            var editor = new TextEditor { Document = ViewModel.XmlTextDocument };
            // The bindings are added to this control, so routed commands raised by the toolbar
            // buttons inside it can reach their handlers.
            CommandBindings.AddRange(ViewModel.CommandBindings);
            // Both casts assume the view model's concrete command types; other types throw
            // InvalidCastException here.
            var clean = ((XmlTextEditorCommands)ViewModel.Commands).Clean;
            Operations = new ItemOperations
            {
                new ItemOperationViewModel { Name = "Clean", ToolTip = "Clear the text", Command = clean, CommandParameter = editor,
                    IsEnabled = true, Identifier = ((WPFCommand<object>)clean).Identifier }
            };
            // The separator entry is recognised later only by its Identifier equal to
            // SeparatorItem.Separator.
            SeparatorItem.AddSeparatorItem(Operations);
            foreach (var (name, toolTip, command) in new[] { ("Copy", "Copy the selected text", ApplicationCommands.Copy),
                ("Undo", "Undo the last change", ApplicationCommands.Undo), ("Redo", "Redo the last undone change", ApplicationCommands.Redo) })
                Operations.Add(new ItemOperationViewModel { Name = name, ToolTip = toolTip, Command = command, CommandParameter = editor, IsEnabled = true });
            var toolBar = new ToolBar();
            // A separator entry becomes a Separator, and every other entry becomes a Button bound
            // to the entry's command and parameter.
            foreach (var operation in Operations)
                toolBar.Items.Add(operation.Identifier == SeparatorItem.Separator ? (object)new Separator()
                    : new Button { Content = operation.Name, ToolTip = operation.ToolTip, Command = operation.Command, CommandParameter = operation.CommandParameter });
            var panel = new DockPanel();
            // The toolbar docks at the top, and the editor, added last, fills the remaining space.
            DockPanel.SetDock(toolBar, Dock.Top);
            panel.Children.Add(toolBar);
            panel.Children.Add(editor);
            Content = panel;
        }

        public XmlTextEditorViewModel ViewModel { get; }

        /// <summary>
        /// The toolbar entries, in the order the toolbar shows them.
        /// </summary>
        public ItemOperations Operations { get; }

        public override DockPositionEnum InitialDockPosition => DockPositionEnum.Center;

        /// <summary>
        /// Both flags always read true, and their setters ignore the value.
        /// </summary>
        public override bool IsReactive { get => true; protected set { } }

        public override bool IsReadonly { get => true; protected set { } }

        public override string PackageName => "Aml.Editor.Plugin.XMLViewer";

        public override void ChangeAMLFilePath(string amlFilePath)
        {
            // Clears the text so that XML from the previous file does not stay on screen.
            ViewModel.XmlTextDocument.Text = string.Empty;
        }

        public override void ChangeSelectedObject(CAEXBasicObject selectedObject)
        {
            // A null object or node gives empty text.
            ViewModel.XmlTextDocument.Text = selectedObject?.Node?.ToString() ?? string.Empty;
        }

        public override void PublishAutomationMLFileAndObject(string amlFilePath, CAEXBasicObject selectedObject)
        {
            // The file path is ignored; only the selected object is shown.
            ChangeSelectedObject(selectedObject);
        }
    }
}
