/*
 * Shows an about dialog that binds to itself and displays the assembly version. The close button
 * shuts the dialog, and a clicked hyperlink is handed to Process.Start.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace Aml.Editor.Plugin.PLCopenXMLViewer
{
   /// <summary>
   /// Interaction logic for About.xaml
   /// </summary>
   public partial class About
   {
      public About()
      {
         // Version is a plain auto-property, so it is set before InitializeComponent loads the
         // XAML bindings that read it.
         DataContext = this;
         var version = Assembly.GetAssembly(typeof(About)).GetName().Version;
         if (version != null)
         {
            Version = version.ToString();
         }

         InitializeComponent();
      }

      public string Version { get; set; }

      private void Close_Click(object sender, RoutedEventArgs e)
      {
         Close();
      }

      private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
      {
         Process.Start(e.Uri.ToString());
      }
   }
}
