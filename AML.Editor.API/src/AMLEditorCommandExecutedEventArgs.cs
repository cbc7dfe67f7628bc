using AML.Editor.API.Commanding;

namespace AML.Editor.API
{
    /// <summary>
    ///     Provides data for the <see cref="AMLEditor.CommandExecuted" /> event.
    /// </summary>
    public class AMLEditorCommandExecutedEventArgs : CommandExecutionEventArgs
    {
        /// <summary>
        /// The command argument is typed as object, so consumers must cast it according to the
        /// command, for example to a path string for OpenDocument.
        /// </summary>
        internal AMLEditorCommandExecutedEventArgs(AMLEditorComandType comand, object commandArgument,
            AMLDocument document)
        {
            Comand = comand;
            CommandArgument = commandArgument;
            // Document can be reassigned internally after construction, letting the host fill it
            // in once the command has finished.
            Document = document;
        }
        /// <summary>
        ///     Gets the command that has been executed.
        /// </summary>
        public AMLEditorComandType Comand { get; }
        /// <summary>
        ///     Gets the argument provided with the related <see cref="Comand" />.
        /// </summary>
        public object CommandArgument { get; }
        /// <summary>
        ///     Provides access to the current <see cref="AMLDocument" />.
        /// </summary>
        public AMLDocument Document { get; internal set; }
    }
}
