// Stand-in for the AvalonEdit text editor control, which no registry here serves: the document of
// an editor, with its own undo history.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>
    /// The text of an editor. Each change of Text can be undone and redone.
    /// </summary>
    public class TextDocument
    {
        private readonly Stack<string> _undo = new Stack<string>();
        private readonly Stack<string> _redo = new Stack<string>();
        private string _text = string.Empty;

        public event EventHandler TextChanged;

        public string Text
        {
            get => _text;
            set
            {
                value = value ?? string.Empty;
                if (value == _text) return;
                _undo.Push(_text);
                _redo.Clear();
                SetText(value);
            }
        }

        public bool CanUndo => _undo.Count > 0;

        public bool CanRedo => _redo.Count > 0;

        public void Undo()
        {
            if (!CanUndo) return;
            _redo.Push(_text);
            SetText(_undo.Pop());
        }

        public void Redo()
        {
            if (!CanRedo) return;
            _undo.Push(_text);
            SetText(_redo.Pop());
        }

        private void SetText(string text)
        {
            _text = text;
            TextChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
