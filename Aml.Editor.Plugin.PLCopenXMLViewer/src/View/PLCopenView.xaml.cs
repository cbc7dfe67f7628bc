/*
 * Wraps one Windows Forms control in a WPF host as a readonly, closable view that docks in the
 * center and ignores published AutomationML files and selections. Each instance keeps the display
 * name and file path its creator passes, and only the view named "Text view" starts active.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Aml.Editor.Plugin.Contracts;
using Aml.Editor.Plugin.WPFBase;
using Aml.Engine.CAEX;

namespace Aml.Editor.Plugin.PLCopenXMLViewer.View
{
   /// <summary>
   /// Interaction logic for PLCopenView.xaml.
   /// </summary>
   public partial class PLCopenView
   {
      internal event EventHandler CloseRequest;
      public override bool CanClose => true;
      public string FilePath { get;  internal set; }
      // suggest an initial docking position for the view
      public override DockPositionEnum InitialDockPosition => DockPositionEnum.Center;

      public override bool IsReactive
      {
         get => true;
         // The setter is empty, so the value stays true whatever the base class assigns.
         protected set {}
      }

      public override bool IsReadonly
      {
         get => true;
         protected set {}
      }

      public override string PackageName => "";

      public override void ChangeAMLFilePath(string amlFilePath)
      {
      }

      // do react on the selected objects from the AutomationML document
      public override void ChangeSelectedObject(CAEXBasicObject selectedObject)
      {
      }

      public override void PublishAutomationMLFileAndObject(string amlFilePath, CAEXBasicObject selectedObject)
      {

      }

      public PLCopenView(System.Windows.Forms.Control control, string displayName)
      {
         InitializeComponent();
         // Making the control the host's child is what renders the WinForms content inside this
         // WPF view.
         MainWinFormHost.Child = control;
         DisplayName = displayName;
          if (displayName == "Text view")
             IsActive = true;
          DataContext = this;
         PaneImage = new BitmapImage(new Uri("pack://application:,,,/Aml.Editor.Plugin.PLCopenXMLViewer;component/Resources/logo.png"));
      }

      /// <summary>
      /// CloseRequest is raised every time the host asks whether the view can terminate, before the
      /// base decides, so subscribers hear of it even if termination does not follow.
      /// </summary>
      protected override bool TerminateCommandCanExecute(object parameter)
      {
         CloseRequest?.Invoke(this, EventArgs.Empty);

         return base.TerminateCommandCanExecute(parameter);
      }
   }
}
