// Stand-in for the maker's engine library (AML.Engine), which may not be fetched: the XML wrapper
// interface that the PLCopen wrappers extend.
using System.Xml.Linq;

namespace Aml.Engine.XML
{
    /// <summary>
    /// A wrapper around an XML element.
    /// </summary>
    public interface IXMLWrapper
    {
        /// <summary>
        /// Gets the wrapped element.
        /// </summary>
        XElement Node { get; }
    }
}
