// Does the editor's part for the WPF plug-ins: a window that hosts the views they add.
//   PluginHost plcopen <file.xml>   the PLCopenXML viewer, handed the file through ViewExternal
//   PluginHost xml <file.aml>       the XML viewer, showing the document's root object
//   PluginHost plugins              the installed plug-ins loaded, and the plug-in manager opened
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Aml.Editor.Plugin.Contracts;
using Aml.Editor.Plugin.PLCopenXMLViewer;
using Aml.Editor.Plugin.XMLViewer;
using Aml.Editor.PlugInManager.Loader;
using Aml.Editor.PlugInManager.ViewModels;
using Aml.Engine.CAEX;

namespace PluginHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var app = new Application();
            var tabs = new TabControl();
            var window = new Window { Title = "Plug-in host", Width = 900, Height = 600, Content = tabs };
            app.MainWindow = window;
            void AddView(IAMLEditorView view) => tabs.Items.Add(new TabItem { Header = view.DisplayName, Content = view });
            switch (args.Length > 0 ? args[0] : "")
            {
                case "plcopen" when args.Length == 2:
                    var viewer = new PLCopenXMLViewerPlugIn();
                    viewer.ViewAdded += (s, view) => AddView(view);
                    viewer.ExecuteCommand(PluginCommandsEnum.Activate, null);
                    var refUri = new XElement("Attribute", new XAttribute("Name", "refURI"),
                        new XElement("Value", new Uri(Path.GetFullPath(args[1])).AbsoluteUri));
                    viewer.ViewExternal(new RefURIAttributeType(refUri), Path.GetFullPath(args[1]));
                    break;
                case "xml" when args.Length == 2:
                    var xmlViewer = new XmlViewerPlugin();
                    AddView(xmlViewer);
                    xmlViewer.ChangeSelectedObject(new CAEXBasicObject(XDocument.Load(args[1]).Root));
                    break;
                case "plugins":
                    PluginLoader.Instance.Reload(PluginManagerViewModel.PlugInFolder);
                    window.Loaded += (s, e) => PluginManagerViewModel.StartPluginManagerDialog.Execute(null);
                    break;
                default:
                    Console.WriteLine("usage: PluginHost plcopen <file.xml> | xml <file.aml> | plugins");
                    return 1;
            }
            return app.Run(window);
        }
    }
}
