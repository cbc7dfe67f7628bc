// Stand-in for the AvalonEdit text editor control, which no registry here serves: an editor built
// on a TextBox that shows and edits a TextDocument.
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit
{
    /// <summary>
    /// A text editor showing one document.
    /// </summary>
    public class TextEditor : ContentControl
    {
        public TextEditor()
        {
            TextArea = new TextArea();
            Content = TextArea;
        }

        public TextArea TextArea { get; }

        public TextDocument Document
        {
            get => TextArea.Document;
            set => TextArea.Document = value;
        }

        public string SelectedText => TextArea.SelectedText;

        public bool CanUndo => Document != null && Document.CanUndo;

        public bool CanRedo => Document != null && Document.CanRedo;

        public void Undo() => Document?.Undo();

        public void Redo() => Document?.Redo();
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>
    /// The editing area: a TextBox kept in step with its document.
    /// </summary>
    public class TextArea : TextBox
    {
        private TextDocument _document;

        public TextArea()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            IsUndoEnabled = false;
            Selection = new Selection();
            TextChanged += (s, e) => { if (_document != null) _document.Text = Text; };
        }

        public Selection Selection { get; }

        public TextDocument Document
        {
            get => _document;
            set
            {
                if (_document != null) _document.TextChanged -= DocumentTextChanged;
                _document = value;
                if (_document != null) _document.TextChanged += DocumentTextChanged;
                DocumentTextChanged(null, null);
            }
        }

        private void DocumentTextChanged(object sender, System.EventArgs e)
        {
            string text = _document?.Text ?? string.Empty;
            if (Text != text) Text = text;
        }
    }

    /// <summary>
    /// The selected text of a text area.
    /// </summary>
    public class Selection
    {
        internal Selection()
        {
        }

        /// <summary>
        /// Puts the selected text into a data object, as the clipboard takes it.
        /// </summary>
        public DataObject CreateDataObject(TextArea textArea)
        {
            return new DataObject(DataFormats.UnicodeText, textArea.SelectedText);
        }
    }
}
