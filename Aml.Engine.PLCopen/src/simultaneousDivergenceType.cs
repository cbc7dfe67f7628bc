/*
 * Wraps a simultaneous divergence element and adds no members beyond the base wrapper.
 */
using System.Xml.Linq;
using Aml.Engine.PLCopen;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: simultaneousDivergenceType
    /// </summary>
    public class simultaneousDivergenceType : PLCopenWrapper
    {
        public simultaneousDivergenceType(XElement basicNode) 
            : base(basicNode) { }

    }
}
