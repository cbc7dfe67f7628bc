// Stand-in for the maker's engine library (AML.Engine), which may not be fetched: a CAEX attribute
// whose value references an external document.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Aml.Engine.CAEX
{
    /// <summary>
    /// Wraps a CAEX Attribute element whose Value child holds a URI.
    /// </summary>
    public class RefURIAttributeType : CAEXBasicObject
    {
        public RefURIAttributeType(XElement node)
            : base(node)
        {
        }

        /// <summary>
        /// Gets the URI in the attribute's Value, or null when it has none.
        /// </summary>
        public Uri TheUri
        {
            get
            {
                string value = Node?.Elements().FirstOrDefault(e => e.Name.LocalName == "Value")?.Value;
                return string.IsNullOrEmpty(value) ? null : new Uri(value, UriKind.RelativeOrAbsolute);
            }
        }
    }
}
