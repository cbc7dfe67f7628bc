using System;

namespace AML.Editor.API.Commanding
{
    /// <summary>
    ///     Provides data for an EventArgs that can be cancellable.
    /// </summary>
    public class CancellableEventArgs : EventArgs
    {
        /// <summary>
        ///     Gets or sets a value that indicates whether the calling component should cancel its internal operations.
        /// </summary>
        public bool Cancel { get; set; } = false;
    }
}
