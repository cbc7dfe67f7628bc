using System;
using System.Xml.Linq;
using Aml.Engine.PLCopen;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: stepType
    /// </summary>
    public class stepType : PLCopenWrapper, INamed
    {
        /// <summary>
        /// Steps carry a name but no globalId, so they implement INamed only and cannot be found by
        /// id.
        /// </summary>
        public stepType(XElement basicNode) 
            : base(basicNode) { }

        /// <summary>
        /// [string] Attribute name
        /// </summary>
        public string name => GetXAttributeValue("name");

    }
}
