/*
 * Creates an empty AvalonEdit text document and a command set bound to it, and exposes the
 * commands' bindings to the view. CommandBindings is read through Commands on each access, so it
 * follows whatever Commands currently holds and is null when Commands is null.
 */
using ICSharpCode.AvalonEdit.Document;
using GalaSoft.MvvmLight;
using Aml.Editor.Plugin.XMLViewer.Commands;

namespace Aml.Editor.Plugin.XMLViewer.ViewModels
{
    public class XmlTextEditorViewModel : ViewModelBase
    {
        private TextDocument xmlTextDocument;
        public XmlTextEditorViewModel()
        {
            XmlTextDocument = new TextDocument();
            Commands = new XmlTextEditorCommands(XmlTextDocument);
            RaisePropertyChanged(() => Commands);
            RaisePropertyChanged(() => CommandBindings);
        }

        public System.Windows.Input.CommandBindingCollection CommandBindings => Commands != null ? Commands.CommandBindings : null;

        public CommandBase Commands { get; set; }

        public TextDocument XmlTextDocument
        {
            get => xmlTextDocument;
            set
            {
                // Notifies only when a different document instance is assigned.
                if(xmlTextDocument != value)
                {
                    xmlTextDocument = value;
                    RaisePropertyChanged(() => XmlTextDocument);
                }
            }
        }
    }
}
