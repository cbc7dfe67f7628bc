using System;

namespace AML.Editor.API.Commanding
{
    /// <summary>
    ///     Provides data for an <see cref="EventArgs" /> that indicate a command execution.
    /// </summary>
    public abstract class CommandExecutionEventArgs : EventArgs
    {
        /// <summary>
        /// The protected constructor limits creation to derived argument types.
        /// </summary>
        protected CommandExecutionEventArgs()
        {
        }
    }
}
