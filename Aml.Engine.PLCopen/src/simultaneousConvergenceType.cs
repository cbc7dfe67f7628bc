/*
 * Wraps a simultaneous convergence element and adds no members of its own beyond the base wrapper.
 */
using System.Xml.Linq;
using Aml.Engine.PLCopen;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: simultaneousConvergenceType
    /// </summary>
    public class simultaneousConvergenceType : PLCopenWrapper
    {
        public simultaneousConvergenceType(XElement basicNode) 
            : base(basicNode) { }

    }
}
