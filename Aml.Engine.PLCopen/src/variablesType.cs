/*
 * Wraps an element that holds variable children and exposes them as a sequence built from
 * variableType.Constructor the first time the variable property is read.
 */
using System.Xml.Linq;
using Aml.Engine.PLCopen;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: variablesType
    /// </summary>
    public class variablesType : PLCopenWrapper
    {
        #region Constructor

        public variablesType(XElement basicNode) 
            : base(basicNode) { }

        #endregion            

        #region Public Properties

        /// <summary>
        /// Sequenceable variableType (child element variable)
        /// </summary>
        public PLCopenSequence<variableType> variable => _variable ?? (_variable = new PLCopenSequence<variableType>(Node, "variable", variableType.Constructor));
    
        #endregion

        #region Fields

        /// <summary>
        /// Stays null until variable is first read; the getter then stores the sequence here and
        /// returns the same object on later reads.
        /// </summary>
        protected PLCopenSequence<variableType> _variable;

        #endregion
    }
}
