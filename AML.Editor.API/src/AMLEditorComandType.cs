using AML.Editor.API.Commanding;

namespace AML.Editor.API
{
    /// <summary>
    ///     Defines the set of possible AML Editor commands.
    /// </summary>
    public enum AMLEditorComandType
    {
        /// <summary>
        ///     Represents the AML "OpenDocument" command.
        ///     <para>
        ///         The command consumer should open a new document using <see cref="AMLEditorCommandExecutingEventArgs.CommandArgument" />
        ///         ,
        ///         where the argument value represents the full path of the document to open.
        ///     </para>
        /// </summary>
        OpenDocument = 0x01,
        /// <summary>
        ///     The command consumer should close the currently active document.
        /// </summary>
        CloseDocument = 0x02
    }
}
