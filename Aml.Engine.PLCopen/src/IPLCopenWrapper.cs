using Aml.Engine.XML;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Interface for all PLCopen wrapper classes.
    /// </summary>
    public interface IPLCopenWrapper : IXMLWrapper
    {
        /// <summary>
        /// Gets the parent object.
        /// </summary>
        /// <returns>Parent object</returns>
        PLCopenWrapper PLCopenParent { get; }

        /// <summary>
        /// Gets the child.
        /// </summary>
        /// <param name="tagName">The Descendant with this tagname.</param>
        /// <returns>The Descendant Node if exists else null</returns>
        PLCopenWrapper PLCopenChild(string tagName);

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <param name="tagName">The descendants with this tagname.</param>
        /// <returns>The Descendants Nodes</returns>
        System.Collections.Generic.IEnumerable<PLCopenWrapper> PLCopenChildren(string tagName);
    }
}
