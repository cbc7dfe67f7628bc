/*
 * Extends the shared edit commands so they also work on an AvalonEdit TextEditor passed as the
 * command parameter. It also adds a Clean command that empties the text document given at
 * construction. Each override calls the base handler first. For Undo and Redo, the editor's own
 * history is used only when the base handler left the request unclaimed. For Copy, the editor's
 * selection decides whenever the parameter is a TextEditor.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using Aml.Editor.Plugin.XMLViewer.Commands;
using ICSharpCode.AvalonEdit;

namespace Aml.Editor.Plugin.XMLViewer.ViewModels
{
    public class XmlTextEditorCommands : XmlEditCommands
    {
        private readonly ICSharpCode.AvalonEdit.Document.TextDocument XmlTextDocument;
        public XmlTextEditorCommands(ICSharpCode.AvalonEdit.Document.TextDocument document)
        {
            XmlTextDocument = document;
            Add(Clean);
        }

        /// <summary>
        /// Created once on first access and registered through Add in the constructor.
        /// </summary>
        public ICommand Clean => clean ?? (clean = new WPFCommand<object>(CleanExecute, CleanCanExecute)
        {
            Identifier = 172
        });
        private WPFCommand<object> clean;

        protected override void CopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            base.CopyCanExecute(sender, e);
            var textEditor = e.Parameter as TextEditor;
            if(textEditor != null)
                e.CanExecute = !string.IsNullOrEmpty(textEditor.SelectedText);
        }

        protected override void CopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            base.CopyExecuted(sender, e);
            var textEditor = e.Parameter as TextEditor;
            if((textEditor != null) && textEditor.TextArea != null && (textEditor.TextArea.Document != null))
            {
                // The copy mirrors the editor's own: it builds the selection's data object and
                // raises DataObjectCopying so handlers can change or cancel it. A cancelled copy
                // leaves both the clipboard and Handled untouched.
                DataObject data = textEditor.TextArea.Selection.CreateDataObject(textEditor.TextArea);
                var args = new DataObjectCopyingEventArgs(data, false);
                textEditor.TextArea.RaiseEvent(args);
                if(args.CommandCancelled) return;
                try
                {
                    // A clipboard that cannot be opened throws ExternalException, which is ignored
                    // here; the command still counts as handled.
                    Clipboard.SetDataObject(data, true);
                }
                catch(ExternalException)
                {
                }
                e.Handled = true;
            }
        }

        protected override void RedoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            base.RedoCanExecute(sender, e);
            // The editor's redo history is consulted only when the base handler reports that it
            // cannot redo.
            if(!e.CanExecute)
            {
                var textEditor = e.Parameter as TextEditor;
                if(textEditor != null)
                    e.CanExecute = textEditor.CanRedo;
            }
        }

        protected override void RedoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            base.RedoExecuted(sender, e);
            if(e.Handled)
                return;
            var textEditor = e.Parameter as TextEditor;
            if(textEditor == null) return;

            textEditor.Redo();
            e.Handled = true;
        }

        protected override void UndoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            base.UndoCanExecute(sender, e);
            if(!e.CanExecute)
            {
                var textEditor = e.Parameter as TextEditor;
                if(textEditor != null) e.CanExecute = textEditor.CanUndo;
            }
        }

        protected override void UndoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            base.UndoExecuted(sender, e);
            if(e.Handled)
                return;
            var textEditor = e.Parameter as TextEditor;
            if(textEditor == null) return;
            textEditor.Undo();
            e.Handled = true;
        }

        private bool CleanCanExecute(object parameter)
        {
            // Clean is available only while the document holds some text.
            return (!string.IsNullOrEmpty(XmlTextDocument.Text));
        }

        private void CleanExecute(object parameter)
        {
            XmlTextDocument.Text = "";
        }
    }
}
