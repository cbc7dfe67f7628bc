/*
 * Wraps a selection convergence element and adds no members beyond the base wrapper.
 */
using System.Xml.Linq;
using Aml.Engine.PLCopen;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: selectionConvergenceType
    /// </summary>
    public class selectionConvergenceType : PLCopenWrapper
    {
        public selectionConvergenceType(XElement basicNode) 
            : base(basicNode) { }

    }
}
