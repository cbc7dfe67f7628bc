using System;
using System.Xml.Linq;
using Aml.Engine.PLCopen;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: pouType
    /// </summary>
    public class pouType : PLCopenWrapper, Aml.Engine.PLCopen.IIDentifier, INamed
    {
        public pouType(XElement basicNode) 
            : base(basicNode) { }

        /// <summary>
        /// Factory handed to sequences; a null element gives a null wrapper rather than a wrapper
        /// around nothing.
        /// </summary>
        public static System.Func<XElement, pouType> Constructor => (n)=> n == null ? null : new pouType(n);

        /// <summary>
        /// [string] Attribute name
        /// </summary>
        public string name => GetXAttributeValue("name");

        /// <summary>
        /// [string] Attribute globalId
        /// </summary>
        public string globalId { 
            // Reading returns whatever the attribute holds; callers that need a reference id can
            // assign one made by CreateGlobalID.
            get => GetXAttributeValue("globalId"); 
            set => SetXAttributeValue("globalId", value);
        }

        /// <summary>
        /// [string] Attribute pouType
        /// </summary>
        public string pouTypeAtt => GetXAttributeValue("pouType");

        /// <summary>
        /// interfaceType (child element interface)
        /// </summary>
        public interfaceType interFace => new interfaceType(Node.Element(XName("interface")));
    
        /// <summary>
        /// Created once on first access and reused, so repeated reads of body share one sequence
        /// object.
        /// </summary>
        private PLCopenSequence<bodyType> _body;

        /// <summary>
        /// Sequenceable bodyType (child element body)
        /// </summary>
        public PLCopenSequence<bodyType> body => _body ?? (_body = new PLCopenSequence<bodyType>(Node, "body", bodyType.Constructor));

        
    }
}
