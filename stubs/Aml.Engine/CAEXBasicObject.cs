// Stand-in for the maker's engine library (AML.Engine), which may not be fetched: the wrapper of
// a CAEX element that the editor hands its plug-ins as the selected object.
using System.Xml.Linq;
using Aml.Engine.XML;

namespace Aml.Engine.CAEX
{
    /// <summary>
    /// Wraps one element of a CAEX document.
    /// </summary>
    public class CAEXBasicObject : IXMLWrapper
    {
        public CAEXBasicObject(XElement node)
        {
            Node = node;
        }

        /// <summary>
        /// Gets the wrapped element.
        /// </summary>
        public XElement Node { get; }
    }
}
