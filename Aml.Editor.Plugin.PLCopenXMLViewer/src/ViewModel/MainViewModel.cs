/*
 * Holds the one PLCopenXML document the viewer shares, replaced by each load from a file or
 * stream. Both loaders report failure with a message box and a false result instead of throwing.
 */
using System;
using System.IO;
using System.Xml;
using GalaSoft.MvvmLight;


namespace Aml.Editor.Plugin.PLCopenXMLViewer.ViewModel
{
   /// <summary>
   /// Singleton view model, which holds the loaded PLCopenXML document.
   /// </summary>
   public class MainViewModel : ViewModelBase
   {
      static MainViewModel()
      {
         // The static constructor creates the only instance, and the private constructor prevents
         // any other.
         Instance = new MainViewModel();
      }

      private MainViewModel()
      {  
      }

      /// <summary>
      /// Gets the MainViewModel singleton instance.
      /// </summary>
      public static MainViewModel Instance { get; }

      public XmlDocument PLCopenDocument { get; private set; }

      internal bool LoadFromFile(string filename)
      {
         try
         {
            // A missing file shows a not-found message instead of letting Load throw.
            if (File.Exists(filename))
            {
               // With a null XmlResolver, external DTDs and entities the document references are
               // not fetched.
               PLCopenDocument = new XmlDocument { XmlResolver = null };
               PLCopenDocument.Load(filename);

               return true;
            }

            System.Windows.MessageBox.Show("PLCopenXML file: \"" + filename + "\" not found!", "File not found");
            return false;
         }
         catch (Exception e)
         {
            System.Windows.MessageBox.Show(e.Message);
            return false;
         }
      }

      internal bool LoadFromStream(Stream stream)
      {
         try
         {
            // The property is assigned before Load, so after a parse error it holds the new,
            // partly loaded document rather than the previous one.
            PLCopenDocument = new XmlDocument { XmlResolver = null };
            PLCopenDocument.Load(stream);

            return true;
         }
         catch (Exception e)
         {
            System.Windows.MessageBox.Show(e.Message);
            return false;
         }
      }
   }
}
