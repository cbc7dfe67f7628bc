using System.Xml.Linq;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Defines a class: interfaceType
    /// </summary>
    public class interfaceType : PLCopenWrapper
    {
        public interfaceType(XElement basicNode)
            : base(basicNode) { }

        PLCopenSequence<variablesType> Group(string tagName) =>
            new PLCopenSequence<variablesType>(Node, tagName, n => n == null ? null : new variablesType(n));

        /// <summary>
        /// Sequenceable variablesType (child element inputVars)
        /// </summary>
        public PLCopenSequence<variablesType> inputVars => Group(PLCopen_CLASSModel_TagNames.INPUTVARS_TYPE);

        /// <summary>
        /// Sequenceable variablesType (child element outputVars)
        /// </summary>
        public PLCopenSequence<variablesType> outputVars => Group(PLCopen_CLASSModel_TagNames.OUTPUTVARS_TYPE);

        /// <summary>
        /// Sequenceable variablesType (child element inOutVars)
        /// </summary>
        public PLCopenSequence<variablesType> inOutVars => Group(PLCopen_CLASSModel_TagNames.INOUTVARS_TYPE);

        /// <summary>
        /// Sequenceable variablesType (child element localVars)
        /// </summary>
        public PLCopenSequence<variablesType> localVars => Group(PLCopen_CLASSModel_TagNames.LOCALVARS_TYPE);

        /// <summary>
        /// Sequenceable variablesType (child element tempVars)
        /// </summary>
        public PLCopenSequence<variablesType> tempVars => Group(PLCopen_CLASSModel_TagNames.TEMPVARS_TYPE);

        /// <summary>
        /// Sequenceable variablesType (child element externalVars)
        /// </summary>
        public PLCopenSequence<variablesType> externalVars => Group(PLCopen_CLASSModel_TagNames.EXTERNALVARS_TYPE);

        /// <summary>
        /// Sequenceable variablesType (child element globalVars)
        /// </summary>
        public PLCopenSequence<variablesType> globalVars => Group(PLCopen_CLASSModel_TagNames.GLOBALVARS_TYPE);

        /// <summary>
        /// Sequenceable variablesType (child element accessVars)
        /// </summary>
        public PLCopenSequence<variablesType> accessVars => Group(PLCopen_CLASSModel_TagNames.ACCESSVARS_TYPE);
    }
}
