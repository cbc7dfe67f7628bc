/*
 * Binds the routed Copy, Undo and Redo commands to virtual handlers in the constructor, so a
 * derived class can replace any pair. Copy goes through ClippboardOperation, while Undo and Redo
 * go to one UndoRedoManager that holds the changes for every selection. Each Executed handler sets
 * Handled only when it acts, which leaves the routed event free to reach other handlers otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using Aml.Editor.Plugin.XMLViewer.UndoRedo;
using Aml.Editor.Plugin.XMLViewer.ViewModels;

namespace Aml.Editor.Plugin.XMLViewer.Commands
{
    /// <summary>
    /// Binds the routed Copy, Undo and Redo commands. The handlers here act when the parameter is
    /// a selection of XML elements and leave any other parameter to a derived class.
    /// </summary>
    public class XmlEditCommands : CommandBase
    {
        public XmlEditCommands()
        {
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, CopyExecuted, CopyCanExecute));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, UndoExecuted, UndoCanExecute));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, RedoExecuted, RedoCanExecute));
        }

        /// <summary>
        /// The changes of the selected elements that can be undone.
        /// </summary>
        public UndoRedoManager UndoRedoManager { get; } = new UndoRedoManager();

        protected virtual void CopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy needs a selection with at least one element; Any reads only the first item.
            e.CanExecute = e.Parameter is IEnumerable<XElement> selection && selection.Any();
        }

        protected virtual void CopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(e.Parameter is IEnumerable<XElement> selection)) return;
            // ToList enumerates the returned sequence, so any deferred work in it runs here.
            ClippboardOperation.CopyToClipboard(selection).ToList();
            e.Handled = true;
        }

        protected virtual void UndoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the parameter's type is checked; the elements themselves play no part in undo.
            e.CanExecute = e.Parameter is IEnumerable<XElement> && UndoRedoManager.CanUndo;
        }

        protected virtual void UndoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The checks repeat because Execute can be raised without a prior CanExecute query.
            if (!(e.Parameter is IEnumerable<XElement>) || !UndoRedoManager.CanUndo) return;
            UndoRedoManager.Undo();
            e.Handled = true;
        }

        protected virtual void RedoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = e.Parameter is IEnumerable<XElement> && UndoRedoManager.CanRedo;
        }

        protected virtual void RedoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(e.Parameter is IEnumerable<XElement>) || !UndoRedoManager.CanRedo) return;
            UndoRedoManager.Redo();
            e.Handled = true;
        }
    }
}
