using System;

namespace AML.Editor.API
{
    /// <summary>
    ///     Represents a AML Document as a <see cref="System.Object" />.
    /// </summary>
    public class AMLDocument
    {
        internal AMLDocument(string filePath)
        {
            FilePath = filePath;
        }
        public string FilePath { get; private set; }
        /// <summary>
        /// The extension test ignores case, so "plant.AMLX" counts as a container while "plant.aml"
        /// does not; a null FilePath throws here.
        /// </summary>
        public bool IsAMLContainer => FilePath.EndsWith(".amlx", StringComparison.OrdinalIgnoreCase);
    }
}
