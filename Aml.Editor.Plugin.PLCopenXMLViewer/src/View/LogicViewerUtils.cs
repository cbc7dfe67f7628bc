/*
 * Reloads the shared POUs singleton from a PLCopenXML document, clearing it first so earlier units
 * do not remain.
 */
using System.Xml;
using POU;

namespace Aml.Editor.Plugin.PLCopenXMLViewer.View
{
    class LogicViewerUtils
    {
       public static void InitializePOUCollection(XmlDocument plcDoc)
       {
          POUs pouCollection = POUs.Instance;
          pouCollection.Collection.Clear();
          pouCollection.Load(plcDoc);
       }
    }
}
