using System.Xml.Linq;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: typesType
    /// </summary>
    public class typesType : PLCopenWrapper
    {
        public typesType(XElement basicNode)
            : base(basicNode) { }

        /// <summary>
        /// Factory handed to sequences; a null element gives null.
        /// </summary>
        public static System.Func<XElement, typesType> Constructor => (n) => n == null ? null : new typesType(n);
    }
}
