using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Xml;
using Aml.Editor.Plugin.Contracts;
using Aml.Editor.Plugin.PLCopenXMLViewer.View;
using Aml.Editor.Plugin.PLCopenXMLViewer.ViewModel;
using Aml.Engine.AmlObjects;
using Aml.Engine.CAEX;

namespace Aml.Editor.Plugin.PLCopenXMLViewer
{
   /// <summary>
   /// The PLCopenXMLViewerPlugIn displays PLCopenXML documents, which are referenced from AutomationML objects,
   /// in several views (Gantt, Impulse, SFC, Text and Table view).
   /// </summary>
   [ExportMetadata("Author", "Example Viewer Team")]
   [ExportMetadata("DisplayName", "PLCopenXML-Viewer")]
   [ExportMetadata("Description", "The PLCopenXML-Viewer is an AutomationML Editor plugin, " +
      "which allows you to display the content of PLCOpenXML-documents, " +
      "which are referenced from AutomationML objects.")]
   [Export(typeof(IAMLEditorViewCollection))]
   public class PLCopenXMLViewerPlugIn : List<IAMLEditorView>, IAMLEditorViewCollection, IAMLEditorExternalsPlugin
   {
      #region PlugIn properties

      /// <summary>
      /// Created once in the constructor; its can-execute is true only while IsActive is false, so
      /// Activate and Terminate alternate.
      /// </summary>
      public PluginCommand ActivatePlugin { get; }
      /// <summary>
      /// Created on first access so the constructor can add the three commands in the order
      /// Activate, Terminate, About.
      /// </summary>
      public List<PluginCommand> Commands => _commands ?? (_commands = new List<PluginCommand>());

      public string DisplayName { get; }

      /// <summary>
      /// true if the external viewer is currently opened.
      /// </summary>
      public bool IsActive { get; private set; }

      /// <summary>
      /// true if the external viewer should automatically be activated when the plug-in is started.
      /// </summary>
      public bool IsAutoActive { get; set; }
      /// <summary>
      /// true if the external viewer can display external resources/documents.
      /// </summary>
      public bool IsExternalsViewer => true;

      /// <summary>
      /// true if the external viewer can react (Rise and Handle) on published AutomationML documents and objects.
      /// </summary>
      public bool IsReactive => true;

      /// <summary>
      /// true if the external viewer will only display the content of external documents (the AutomationML document will be readonly).
      /// </summary>
      public bool IsReadonly => true;

      /// <summary>
      /// A MimeType in Microsoft format, the external viewer can display.
      /// </summary>
      public string MIMEType => AutomationMLContainer.RelationshipType.PLCopenXml.MimeType;

      /// <summary>
      /// The name of the plug-in library. The plug-in can use this name to find a specific stylesheet or other stored resources in the plug-in directory.
      /// </summary>
      public string PackageName => "Aml.Editor.Plugin.PLCopenXMLViewer";

      public PluginCommand TerminatePlugin { get; }
      #endregion

      public PLCopenXMLViewerPlugIn()
      {
         DisplayName = "PLCopenXML-Viewer";
         ActivatePlugin = new PluginCommand { Command = new RelayCommand<object>(ActivateCommandExecute, ActivateCommandCanExecute), CommandName = "Activate", CommandToolTip = "Activation of the PlugIn" };
         TerminatePlugin = new PluginCommand { Command = new RelayCommand<object>(TerminateCommandExecute, TerminateCommandCanExecute), CommandName = "Terminate", CommandToolTip = "Termination of the PlugIn" };
         Commands.Add(ActivatePlugin);
         Commands.Add(TerminatePlugin);
         Commands.Add(new PluginCommand { CommandName = "About", Command = AboutCommand, CommandToolTip = "About PLCopenXML-Viewer" });
      }

      #region externals

      /// <summary>
      /// Terminates all views of the plugin and removes them, when another AutomationML file is used.
      /// </summary>
      /// <param name="amlFilePath">The new application file path.</param>
      public void ChangeAMLFilePath(string amlFilePath)
      {
         // Clearing the last path makes the next ViewExternal call reload even when it names the
         // same document again.
         _lastfilePath = "";
         foreach (var amlPlugin in this)
         {
            amlPlugin.TerminatePlugin.Command.Execute(null);
         }

         // Removes the views only after each one has run its own Terminate command.
         Clear();
      }

      /// <summary>
      /// Change the actual used CAEXObject. The selection is not used by this plugin.
      /// </summary>
      /// <param name="selectedObject">The selected object.</param>
      public void ChangeSelectedObject(CAEXBasicObject selectedObject)
      {

      }

      /// <summary>
      /// Activate and Terminate run only when their can-execute allows it; any other command value
      /// is ignored.
      /// </summary>
      public void ExecuteCommand(PluginCommandsEnum command, string amlFilePath)
      {
         switch (command)
         {
            case PluginCommandsEnum.Activate:
               if (ActivatePlugin.Command.CanExecute(amlFilePath))
               {
                  // Forget the last document so the following ViewExternal call rebuilds the views
                  // rather than being skipped as unchanged.
                  _lastfilePath = "";
                  ActivatePlugin.Command.Execute(amlFilePath);
               }

               break;
            case PluginCommandsEnum.Terminate:
               if (TerminatePlugin.Command.CanExecute(amlFilePath))
               {
                   _lastfilePath = "";
                   TerminatePlugin.Command.Execute(amlFilePath);
               }

               break;
         }


      }

      /// <summary>
      /// Represents the central messaging mechanism between the faced plugins an the main application at runtime.
      /// The implementation gets notified with all relevant information if the active AutomationML document has changed, or if another object was selected.
      /// </summary>
      /// <param name="amlFilePath">The file path to the new active AutomationML file.</param>
      /// <param name="selectedObject">The last selected CAEXObject.</param>
      public void PublishAutomationMLFileAndObject(string amlFilePath, CAEXBasicObject selectedObject)
      {
         // Any published file marks the plug-in active, so a later Activate command is refused
         // until Terminate runs.
         IsActive = true;
         if (selectedObject != null)
            ChangeSelectedObject(selectedObject);
      }
      /// <inheritdoc />
      public event EventHandler PluginActivated;
      /// <inheritdoc />
      public event EventHandler PluginTerminated;
      /// <inheritdoc />
      public event EventHandler<IAMLEditorView> ViewAdded;
      #endregion

      #region private members
      // these lists will be exported to the main application via the MEF interfaces
      private List<PluginCommand> _commands;

      public RelayCommand<object> AboutCommand => aboutCommand ?? (aboutCommand = new RelayCommand<object>(AboutCommandExecute, AboutCommandCanExecute));

      private RelayCommand<object> aboutCommand;
      private bool AboutCommandCanExecute(object parameter)

      {
         return true;
      }

      private void AboutCommandExecute(object parameter)

      {
         // display the about  dialog box.
         var about = new About { Owner = System.Windows.Application.Current.MainWindow };
         about.ShowDialog();
      }

      /// <summary>
      /// Activation is allowed only while the plug-in is inactive.
      /// </summary>
      private bool ActivateCommandCanExecute(object parameter)
      {
         return !IsActive;
      }

      private void ActivateCommandExecute(object parameter)
      {
         IsActive = true;

         PluginActivated?.Invoke(this, EventArgs.Empty);
      }

      /// <summary>
      /// Creates the views for the loaded PLCopenXML document.
      /// </summary>
      /// <param name="plcDoc">The PLCopenXML document</param>
      /// <param name="file">The path of the PLCopenXML file</param>
      private void InitPLCViews(XmlDocument plcDoc, string file)
      {
         try
         {
            // The POU collection is shared by every view, so it must be filled before any view is
            // built from it.
            LogicViewerUtils.InitializePOUCollection(plcDoc);

            var ganttTab = GanttView.GanttTabControl.Instance;
            // The Gantt tab control is a shared instance; old pages are removed so that a reload
            // does not duplicate them.
            ganttTab.Controls.Clear();
            foreach (var item in POU.POUs.Instance.Collection)
            {
                var diagramTabPage = new Templates.DiagramTabPage(item);
                ganttTab.Controls.Add(diagramTabPage);
                var ganttView = new GanttView.GanttView(item);
                diagramTabPage.Controls.Add(ganttView);
            }

            // Each view is announced right after it is added, so this[Count - 1] is always the
            // view that was just added.
            Add(new PLCopenView(ganttTab, "Gantt view") {FilePath = file});
            ViewAdded?.Invoke(this, this[Count-1]);

            var impulseTab = ImpulseView.ImpulseTabControl.Instance;
            impulseTab.Load();
            Add(new PLCopenView(impulseTab, "Impulse view"){FilePath = file});
            ViewAdded?.Invoke(this, this[Count - 1]);

            var sfcTab = SFCView.SFCTabControl.Instance;
            sfcTab.InitializeControls();
            Add(new PLCopenView(sfcTab, "SFC view") { FilePath = file });
            ViewAdded?.Invoke(this, this[Count - 1]);

            TextView.TextView textView = TextView.TextView.Instance;
            textView.TextViewTree.Rebuild();
            Add(new PLCopenView(textView, "Text view"){FilePath = file});
            ViewAdded?.Invoke(this, this[Count - 1]);

            var tableTab = TableView.TableViewTabControl.Instance;
            tableTab.Load();
            Add(new PLCopenView(tableTab, "PLCopen tables") {FilePath = file});
            ViewAdded?.Invoke(this, this[Count - 1]);
         }
         catch (Exception e)
         {
            // The views built so far stay; the user is told why the others are missing.
            System.Windows.MessageBox.Show(e.Message);
         }

         // add event handlers, so that the plugin will react to the close request of the individual views.
         foreach (PLCopenView view in this)
         {
            view.CloseRequest += View_CloseRequest;
         }
      }

     
      private string _lastfilePath;

      /// <summary>
      /// Closing any single view resets the last path, so the next ViewExternal call reloads the
      /// document and rebuilds all views.
      /// </summary>
      private void View_CloseRequest(object sender, EventArgs e)
      {
         _lastfilePath = "";
      }

      /// <summary>
      /// Termination is allowed only while the plug-in is active.
      /// </summary>
      private bool TerminateCommandCanExecute(object parameter)
      {
         return IsActive;
      }
      private void TerminateCommandExecute(object parameter)
      {
         // The last path is cleared before the views are terminated; each view's can-execute
         // raises CloseRequest, which clears it again.
         _lastfilePath = "";
         IsActive = false;

         PluginTerminated?.Invoke(this, EventArgs.Empty);

         foreach (var view in this)
         {
            view.TerminatePlugin.Command.Execute(parameter);
         }
      }

      #endregion

      public void ViewExternal(RefURIAttributeType attribute, string filePath)
      {
         

         // The views are rebuilt only when the path differs from the last one loaded; an empty
         // last path always counts as a change.
         if (!FileHasChanged(filePath))
            return;

         foreach (PLCopenView v in this)
         {
            // Unsubscribing first keeps the views being terminated here from resetting
            // _lastfilePath through CloseRequest.
            v.CloseRequest -= View_CloseRequest;
            v.TerminatePlugin.Command.Execute(null);
         }

         Clear();

         if (MainViewModel.Instance.LoadFromFile(filePath))
         {
           InitPLCViews(MainViewModel.Instance.PLCopenDocument, filePath);
         }

         // Stored even when loading fails, so repeating the same path does nothing until a view is
         // closed or the plug-in is terminated.
         _lastfilePath = filePath;
      }

      public void ViewExternal(RefURIAttributeType attribute, Stream memoryStream)
      {
         // Documents read from a stream are compared by their URI; a null URI becomes a null path.
         if (!FileHasChanged(attribute.TheUri?.ToString()))
            return;


         foreach (PLCopenView v in this)
         {
            v.CloseRequest -= View_CloseRequest;
            v.TerminatePlugin.Command.Execute(null);
         }

         Clear();
         if (MainViewModel.Instance.LoadFromStream(memoryStream))
         {
            // A document from a stream has no file path, so the views get an empty FilePath.
            InitPLCViews(MainViewModel.Instance.PLCopenDocument, "");
         }
      }

      /// <summary>
      /// Returns true when the path differs from the last one, and stores the new path as a side
      /// effect. Example: "a%20b.xml" after "a b.xml" gives false.
      /// </summary>
      private bool FileHasChanged(string filePath)
      {
         if( string.IsNullOrEmpty(_lastfilePath))
         {
            _lastfilePath = filePath;
            return true;
         }


         if (FilesAreEqual(filePath))
         {
            return false;
         }

         _lastfilePath = filePath;
         return true;
      }

      private bool FilesAreEqual(string filePath)
      {
         // A document without a path (a stream without URI) never equals the last one.
         if (string.IsNullOrEmpty(_lastfilePath) || filePath == null)
            return false;

         // Both paths are unescaped and made absolute, so escaped and relative spellings of one
         // file compare equal.
         return Path.GetFullPath(Uri.UnescapeDataString(filePath)) == Path.GetFullPath(Uri.UnescapeDataString(_lastfilePath));
      }
   }
}
