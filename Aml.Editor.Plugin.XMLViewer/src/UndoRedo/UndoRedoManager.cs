using System.Collections.Generic;

namespace Aml.Editor.Plugin.XMLViewer.UndoRedo
{
    /// <summary>
    /// Keeps the recorded changes: Undo reverses the newest, Redo reapplies the last undone. A new
    /// change drops what was undone.
    /// </summary>
    public class UndoRedoManager
    {
        private readonly Stack<IUndoEvent> _undo = new Stack<IUndoEvent>();
        private readonly Stack<IUndoEvent> _redo = new Stack<IUndoEvent>();

        public bool CanUndo => _undo.Count > 0;

        public bool CanRedo => _redo.Count > 0;

        public void InsertObjectforUndoRedo(IUndoEvent undoEvent)
        {
            _undo.Push(undoEvent);
            _redo.Clear();
        }

        public void Undo()
        {
            if (!CanUndo) return;
            var undoEvent = _undo.Pop();
            undoEvent.Undo();
            _redo.Push(undoEvent);
        }

        public void Redo()
        {
            if (!CanRedo) return;
            var undoEvent = _redo.Pop();
            undoEvent.Redo();
            _undo.Push(undoEvent);
        }
    }
}
