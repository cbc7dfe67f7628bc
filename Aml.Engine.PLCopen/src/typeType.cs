using System.Xml.Linq;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: typeType
    /// </summary>
    public class typeType : PLCopenWrapper
    {
        public typeType(XElement basicNode)
            : base(basicNode) { }
    }
}
