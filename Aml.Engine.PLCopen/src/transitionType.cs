using System;
using System.Xml.Linq;
using Aml.Engine.PLCopen;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: transitionType
    /// </summary>
    public class transitionType : PLCopenWrapper, Aml.Engine.PLCopen.IIDentifier, INamed
    {
        /// <summary>
        /// Transitions carry both a globalId and a name, unlike steps, which carry only a name.
        /// </summary>
        public transitionType(XElement basicNode) 
            : base(basicNode) { }

        /// <summary>
        /// [string] Attribute globalId
        /// </summary>
        public string globalId { 
            // Setting the value writes the globalId attribute straight onto the wrapped element.
            get => GetXAttributeValue("globalId"); 
            set => SetXAttributeValue("globalId", value);
        }

        /// <summary>
        /// [string] Attribute name
        /// </summary>
        public string name => GetXAttributeValue("name");
    }
}
