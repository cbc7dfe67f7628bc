using System;
using System.Xml.Linq;
using Aml.Engine.PLCopen;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: variableType
    /// </summary>
    public class variableType : PLCopenWrapper, Aml.Engine.PLCopen.IIDentifier, INamed
    {
        public variableType(XElement basicNode) 
            : base(basicNode) { }

        /// <summary>
        /// Passed to sequences as the element factory; a null element yields null.
        /// </summary>
        public static System.Func<XElement, variableType> Constructor => (n)=> n == null ? null : new variableType(n);
    
        /// <summary>
        /// typeType (child element type)
        /// </summary>
        public typeType type => new typeType(Node.Element(XName("type")));

        /// <summary>
        /// [string] Attribute globalId
        /// </summary>
        public string globalId { 
            // Reads and writes the same globalId attribute that FindVariableWithId compares
            // against.
            get => GetXAttributeValue("globalId"); 
            set => SetXAttributeValue("globalId", value);
        }

        /// <summary>
        /// [string] Attribute name
        /// </summary>
        public string name => GetXAttributeValue("name");
    }
}
