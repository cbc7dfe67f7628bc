using AML.Editor.API.Commanding;

namespace AML.Editor.API
{
    /// <summary>
    ///     Set of APIs to interact with the AML Editor.
    /// </summary>
    public class AMLEditor
    {
        private AMLDocument _activeDocument;
        /// <summary>
        ///     Initializes a default instance of <see cref="AMLEditor" />.
        /// </summary>
        internal AMLEditor()
        {
            Settings = new AMLEditorSettings();
            // The static AMLApplication always points to the most recently constructed editor, so
            // a second instance replaces the first for every caller of the static property.
            AMLApplication = this;
        }
        #region Editor methods
        /// <summary>
        ///     Occurs when a command is about to be executed by the AML Editor.
        /// </summary>
        public event AMLEditorCommandExecutingEventHandler CommandExecuting;
        internal bool CancelExecution(AMLEditorCommandExecutingEventArgs args)
        {
            // Handlers all share one args object, so a later subscriber can reset Cancel that an
            // earlier one set; the value left after the last handler wins.
            CommandExecuting?.Invoke(this, args);
            // With no subscribers Cancel keeps its default of false, so the command runs.
            return args.Cancel;
        }
        /// <summary>
        ///     Occurs when a command finished executing in the AML Editor.
        /// </summary>
        public event AMLEditorCommandExecutedEventHandler CommandExecuted;
        internal void EndExecution(AMLEditorCommandExecutedEventArgs args)
        {
            CommandExecuted?.Invoke(this, args);
        }
        /// <summary>
        /// This static event lets the host carry out requests; with no host subscribed,
        /// OpenAMLDocument and CloseActiveDocument do nothing and report nothing.
        /// </summary>
        internal static event CommandInvocationEventHandler CommandInvocation;
        /// <summary>
        ///     Opens the specified AML document in the AML Editor.
        /// </summary>
        /// <param name="filePath">The full file path to the AML file to open in the editor.</param>
        public void OpenAMLDocument(string filePath)
        {
            // The request goes out as executed-args carrying the file path as the argument and a
            // null document, and is raised with the static instance as sender rather than this.
            CommandInvocation?.Invoke(AMLApplication, new AMLEditorCommandExecutedEventArgs(
                AMLEditorComandType.OpenDocument, filePath, null));
        }
        /// <summary>
        ///     Closes the currently active document.
        /// </summary>
        public void CloseActiveDocument()
        {
            // Close carries neither an argument nor a document, because it always targets
            // whichever document is active.
            CommandInvocation?.Invoke(AMLApplication, new AMLEditorCommandExecutedEventArgs(
                AMLEditorComandType.CloseDocument, null, null));
        }
        /// <summary>
        ///     Represents the method that will handle the <see cref="CommandInvocation" /> event of a <see cref="AMLEditor" />.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal delegate void CommandInvocationEventHandler(object sender, CommandExecutionEventArgs e);
        /// <summary>
        ///     Represents the method that will handle the <see cref="CommandExecuting" /> event of a <see cref="AMLEditor" />.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void AMLEditorCommandExecutingEventHandler(object sender, AMLEditorCommandExecutingEventArgs e);
        /// <summary>
        ///     Represents the method that will handle the <see cref="CommandExecuted" /> event of a <see cref="AMLEditor" />.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void AMLEditorCommandExecutedEventHandler(object sender, AMLEditorCommandExecutedEventArgs e);
        #endregion Editor methods
        #region Editor properties
        /// <summary>
        ///     Gets the AML Editor settings.
        /// </summary>
        public AMLEditorSettings Settings { get; internal set; }
        /// <summary>
        ///     Gets the currently active document in AML Editor.
        /// </summary>
        public AMLDocument ActiveDocument
        {
            get => _activeDocument;
            internal set
            {
                // Reference comparison means assigning the same instance raises no event, while a
                // different instance with an equal path still does; setting null from non-null
                // raises the event with a null document.
                if (!ReferenceEquals(_activeDocument, value))
                {
                    _activeDocument = value;
                    ActiveDocumentChanged?.Invoke(this, new ActiveDocumentChangedEventArgs(value));
                }
            }
        }
        /// <summary>
        ///     Occurs when the <see cref="AMLEditor.ActiveDocument" /> property value changes.
        /// </summary>
        public event ActiveDocumentChangedEventHandler ActiveDocumentChanged;
        /// <summary>
        ///     Represents the method that will handle the <see cref="ActiveDocumentChanged" /> of a <see cref="AMLEditor" />.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ActiveDocumentChangedEventHandler(object sender, ActiveDocumentChangedEventArgs e);
        /// <summary>
        ///     Gets an instance of <see cref="AMLEditor" /> application.
        /// </summary>
        public static AMLEditor AMLApplication { get; private set; }
        #endregion Editor properties
    }
}
