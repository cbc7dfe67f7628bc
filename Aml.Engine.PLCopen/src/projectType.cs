/*
 * Wraps a PLCopen project element and exposes its types children as a sequence that is built on
 * first access and then cached.
 */
using System;
using System.Xml.Linq;
using Aml.Engine.PLCopen;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: projectType
    /// </summary>
    public class projectType : PLCopenWrapper
    {
        public projectType(XElement basicNode) 
            : base(basicNode) { }

        /// <summary>
        /// Factory handed to sequences; it maps a null element to null instead of wrapping it.
        /// </summary>
        public static System.Func<XElement, projectType> Constructor => (n)=> n == null ? null : new projectType(n);
   
        /// <summary>
        /// Stays null until types is first read, then reused.
        /// </summary>
        private PLCopenSequence<typesType> _types;

        /// <summary>
        /// Sequenceable typesType (child element types)
        /// </summary>
        public PLCopenSequence<typesType> types => _types ?? (_types = new PLCopenSequence<typesType>(Node, "types", typesType.Constructor));

        
    }
}
