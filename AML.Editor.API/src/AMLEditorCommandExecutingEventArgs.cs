using AML.Editor.API.Commanding;

namespace AML.Editor.API
{
    /// <summary>
    ///     Provides data for the <see cref="AMLEditor.CommandExecuting" /> event.
    /// </summary>
    public class AMLEditorCommandExecutingEventArgs : CancellableEventArgs
    {
        /// <summary>
        /// Every value is fixed at construction, so handlers can only change the inherited Cancel
        /// flag.
        /// </summary>
        internal AMLEditorCommandExecutingEventArgs(AMLEditorComandType comand, object commandArgument,
            AMLDocument document)
        {
            Comand = comand;
            CommandArgument = commandArgument;
            // A null document is possible, for example when no document is active before an open.
            Document = document;
        }
        /// <summary>
        ///     Gets the command that is to be executed.
        /// </summary>
        public AMLEditorComandType Comand { get; }
        /// <summary>
        ///     Gets the argument provided with the related <see cref="Comand" />.
        /// </summary>
        public object CommandArgument { get; }
        /// <summary>
        ///     Provides access to the current <see cref="AMLDocument" />.
        /// </summary>
        public AMLDocument Document { get; }
    }
}
