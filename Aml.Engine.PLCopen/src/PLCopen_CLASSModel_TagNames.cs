/*
 * Holds the local XML element names used to find PLCopen nodes, such as the variable and pou names
 * that FindVariableWithId and FindPOUWithId search for. It also derives an element name from a
 * wrapper class name by cutting a trailing "Type" through its own TrimEnd extension.
 */
namespace Aml.Engine.PLCopen
{
    public static class PLCopen_CLASSModel_TagNames
    {
        /// <summary>
        /// Each value is a local name without namespace and is compared case-sensitively, so FBD,
        /// SFC, ST, IL and LD must keep their uppercase spelling.
        /// </summary>
        public const string POU_TYPE = "pou";
        public const string POUS_TYPE = "pous";
        public const string PROJECT_TYPE = "project";
        public const string INTERFACE_TYPE = "interface";
        public const string TYPES_TYPE = "types";
        public const string TYPE_TYPE = "type";
        public const string VARIABLE_TYPE = "variable";
        public const string INPUTVARS_TYPE = "inputVars";
        public const string OUTPUTVARS_TYPE = "outputVars";
        public const string INOUTVARS_TYPE = "inOutVars";
        public const string TRANSITION_TYPE = "transition";
        public const string ACTION_TYPE = "action";
        public const string LOCALVARS_TYPE = "localVars";
        public const string TEMPVARS_TYPE = "tempVars";
        public const string EXTERNALVARS_TYPE = "externalVars";
        public const string GLOBALVARS_TYPE = "globalVars";
        public const string ACCESSVARS_TYPE = "accessVars";
        public const string BODY_TYPE = "body";
        public const string FBD_TYPE = "FBD";
        public const string SFC_TYPE = "SFC";
        public const string ST_TYPE = "ST";
        public const string IL_TYPE = "IL";
        public const string LD_TYPE = "LD";
        public const string STEP_TYPE = "step";
        public const string BLOCK_TYPE = "block";
        public const string ACTIONBLOCK_TYPE = "actionBlock";
        public const string SELECTION_DIVERGENCE_TYPE = "selectionDivergence";
        public const string SELECTION_CONVERGENCE_TYPE = "selectionConvergence";
        public const string SIMULTANEOUS_DIVERGENCE_TYPE = "simultaneousDivergence";
        public const string SIMULTANEOUS_CONVERGENCE_TYPE = "simultaneousConvergence";

        /// <summary>
        /// Maps a wrapper class to its element name by naming convention: typeof(pouType) gives
        /// "pou" and typeof(selectionConvergenceType) gives "selectionConvergence"; a name without
        /// the suffix comes back unchanged.
        /// </summary>
        public static string TagName(System.Type plcOpenWrapperType)
        {
            if (plcOpenWrapperType == null) throw new System.ArgumentNullException(nameof(plcOpenWrapperType));
            return plcOpenWrapperType.Name.TrimEnd("Type");
        }

        internal static string TrimEnd(this string input, string suffixToRemove)
        {
            // A null input or suffix, or an input that does not end with the suffix, is returned
            // as it is.
            if (input != null && suffixToRemove != null && input.EndsWith(suffixToRemove))
            {
                // Only one occurrence is cut, so "typeType" becomes "type", not an empty string.
                return input.Substring(0, input.Length - suffixToRemove.Length);
            }
            return input;
        }
    }
}
