using System;

namespace AML.Editor.API
{
    /// <summary>
    ///     Provides data for the <see cref="AMLEditor.ActiveDocumentChanged" /> event.
    /// </summary>
    public class ActiveDocumentChangedEventArgs : EventArgs
    {
        internal ActiveDocumentChangedEventArgs(AMLDocument document)
        {
            ActiveDocument = document;
        }
        /// <summary>
        ///     Gets the current <see cref="AMLDocument" />.
        /// </summary>
        public AMLDocument ActiveDocument { get; }
    }
}
