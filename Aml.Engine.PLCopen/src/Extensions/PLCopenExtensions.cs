using System;
using System.Linq;
using System.Xml.Linq;

namespace Aml.Engine.PLCopen.Extensions
{
    /// <summary>
    /// This class provides functionality related to the <see cref="XElement" /> type used in PLCopen.
    /// </summary>
    public static class PLCopenExtensions
    {
        /// <summary>
        /// Determines whether the specified node is a PLC project.
        /// </summary>
        /// <param name="node">The node to test.</param>
        /// <returns>True, if project, otherwise false</returns>
        public static bool IsProject(this XElement node)
        {
            // Only the local name is compared, so a project element matches whatever its namespace
            // is; a null node throws.
            return node.Name.LocalName == "project";
        }

        /// <summary>
        /// Determines whether the specified node is a PLCopen pou.
        /// </summary>
        /// <param name="node">The node mode.</param>
        public static bool IsPou(this XElement node)
        {
            return node.Name.LocalName == "pou";
        }

        /// <summary>
        /// Determines whether the specified node is a SFC POU.
        /// </summary>
        /// <param name="node">The node.</param>
        public static bool IsSFCPou(this XElement node)
        {
            // Elements other than pou return false before any body is wrapped or read.
            if (!node.IsPou())
                return false;

            var pou = new pouType(node);
            // Only the first body is checked, so a pou whose SFC body is not the first one is not
            // reported as SFC.
            return pou.body.Exists && pou.body.First.SFC.Exists;
        }

        /// <summary>
        /// Determines whether the specified node is an FBD POU.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True if node is FBD pou</returns>
        public static bool IsFBDPou(this XElement node)
        {
            if (!node.IsPou())
                return false;

            var pou = new pouType(node);

            // Like the other language checks, only the first body decides the result.
            return pou.body.Exists && pou.body.First.FBD.Exists;
        }
        /// <summary>
        /// Returns the name with the given tag of an XML node taking the namespace into account, if
        /// the element is not null.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="tagname">The element tag.</param>
        /// <returns>
        /// An <see cref="XName" /> object based on the tag itself or the tag name prefixed with the
        /// namespace of the contextElement.
        /// </returns>
        internal static XName XName(this XElement node, string tagname)
        {
            // With a null node the namespace stays null, so the plain tag name is returned.
            XNamespace ns = node?.Name.Namespace;
            // Keeps lookups in the document's namespace; a plain name would not match namespaced
            // children.
            return ns != XNamespace.None ? ns + tagname : tagname;
        }
        /// <summary>
        /// Creates the appropriate <see cref="PLCopenWrapper" /> for the specified PLCopen element.
        /// </summary>
        /// <param name="element">The PLCopen element.</param>
        /// <returns>The new wrapper object</returns>
        public static PLCopenWrapper CreatePLCopenWrapper(this XElement element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            Func<XElement, PLCopenWrapper> creator;
            // The local name selects the factory, so elements with the same name in different
            // namespaces get the same wrapper.
            if (!PLCopenTypeDictionary.Instance.TryGetCreator(element.Name.LocalName, out creator))
                throw new ArgumentException($"Don't know how to wrap XML node of {element.Name}", nameof(element));
            return creator(element);
        }
        /// <summary>
        /// Creates a new instance of the appropriate wrapper class for the XML node
        /// <paramref name="xmlNode">The XML node to wrap.</paramref>
        /// </summary>
        public static T CreatePLCopenWrapper<T>(XElement xmlNode) where T : PLCopenWrapper
        {
            // Gives null when the node is null or the created wrapper is not a T, but unknown
            // element names still throw.
            return xmlNode?.CreatePLCopenWrapper() as T;
        }

        /// <summary>
        /// Determines whether the specified node is a IL POU.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True if node is IL pou</returns>
        public static bool IsILPou(this XElement node)
        {
            if (!node.IsPou())
                return false;

            var pou = new pouType(node);
            // Only the first body is checked for an IL child.
            return pou.body.Exists && pou.body.First.IL.Exists;
        }
        /// <summary>
        /// Determines whether the specified node is a ST POU.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True if node is ST pou</returns>
        public static bool IsSTPou(this XElement node)
        {
            if (!node.IsPou())
                return false;

            var pou = new pouType(node);
            // Only the first body is checked for an ST child.
            return pou.body.Exists && pou.body.First.ST.Exists;
        }

        /// <summary>
        /// Determines whether the specified node is a LD POU.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True if node is LD pou</returns>
        public static bool IsLDPou(this XElement node)
        {
            if (!node.IsPou())
                return false;

            var pou = new pouType(node);
            // Only the first body is checked for an LD child.
            return pou.body.Exists && pou.body.First.LD.Exists;
        }
        /// <summary>
        /// Determines whether the specified node pous node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if pous else false</returns>
        public static bool IsPous(this XElement node)
        {
            return node.Name.LocalName == "pous";
        }
        /// <summary>
        /// Determines whether the specified node is a block.
        /// </summary>
        /// <param name="node">The node .</param>
        /// <returns>True if node is block</returns>
        public static bool IsBlock(this XElement node)
        {
            return node.Name.LocalName == "block";
        }
        /// <summary>
        /// Determines whether the specified node is a types.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if types else false</returns>
        public static bool IsTypes(this XElement node)
        {
            return node.Name.LocalName == "types";
        }

        /// <summary>
        /// Determines whether the specified node is a variable.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if variable else false</returns>
        public static bool IsVariable(this XElement node)
        {
            return node.Name.LocalName == "variable";
        }

        /// <summary>
        /// Determines whether the specified node is a step.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if step else false</returns>
        public static bool IsStep(this XElement node)
        {
            return node.Name.LocalName == "step";
        }
        /// <summary>
        /// Determines whether the specified node is a fbd.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if fbd else false</returns>
        public static bool IsFBD(this XElement node)
        {
            return node.Name.LocalName == "FBD";
        }

        /// <summary>
        /// Determines whether the specified node is a sfc.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if sfc else false</returns>
        public static bool IsSFC(this XElement node)
        {
            return node.Name.LocalName == "SFC";
        }

        /// <summary>
        /// Determines whether the specified node is a ld.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if ld else false</returns>
        public static bool IsLD(this XElement node)
        {
            return node.Name.LocalName == "LD";
        }

        /// <summary>
        /// Determines whether the specified node is a body.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if body else false</returns>
        public static bool IsBody(this XElement node)
        {
            return node.Name.LocalName == "body";
        }

        /// <summary>
        /// Determines whether the specified node is a simultaneous convergence.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if simultaneous convergence else false</returns>
        public static bool IsSimultaneousConvergence(this XElement node)
        {
            return node.Name.LocalName == "simultaneousConvergence";
        }

        /// <summary>
        /// Determines whether the specified node is a simultaneous divergence.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if simultaneous divergence else false</returns>
        public static bool IsSimultaneousDivergence(this XElement node)
        {
            return node.Name.LocalName == "simultaneousDivergence";
        }

        /// <summary>
        /// Determines whether the specified node is a selection convergence.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if selection convergence else false</returns>
        public static bool IsSelectionConvergence(this XElement node)
        {
            return node.Name.LocalName == "selectionConvergence";
        }

        /// <summary>
        /// Determines whether the specified node is a selection divergence.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if selection divergence else false</returns>
        public static bool IsSelectionDivergence(this XElement node)
        {
            return node.Name.LocalName == "selectionDivergence";
        }

        /// <summary>
        /// Creates a GUID string with the "AML_" prefix.
        /// </summary>
        /// <returns>String representing GUID</returns>
        public static string CreateGlobalID()
        {
            // Format "N" gives 32 hex digits with no hyphens, so the id is "AML_" followed by 32
            // characters, 36 in all.
            return "AML_" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Creates a reference URI from the base URI of the node's document and the given globalId.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="globalId">The globalId</param>
        public static string CreateRefUri(this XElement node, string globalId)
        {
            // A node without a document gives "#" plus the id, because concatenating null adds
            // nothing.
            return node.Document?.BaseUri + "#" + globalId;
        }

        /// <summary>
        /// Create reference uri by given globalId and file name
        /// </summary>
        /// <param name="globalId">The globalId</param>
        /// <param name="fileName">The file name</param>
        /// <returns>The reference uri</returns>
        public static string CreateRefUri(string globalId, string fileName)
        {
            // The id comes after "#", so "lib.xml" and "AML_1" give "lib.xml#AML_1".
            return fileName + "#" + globalId;
        }

        /// <summary>
        /// Determines whether the specified node variable input element.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if variable input variable else false</returns>
        public static bool IsInputVariable(this XElement node)
        {
            // The parent is read only when the node is a variable; a root variable with no parent
            // throws here.
            return node.IsVariable() && node.Parent.IsInputVars();
        }

        /// <summary>
        /// Determines whether the specified node output variable.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if variable output variable else false</returns>
        public static bool IsOutputVariable(this XElement node)
        {
            return node.IsVariable() && node.Parent.IsOutputVars();
        }

        /// <summary>
        /// Determines whether the specified node in out variable.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if variable in out variable else false</returns>
        public static bool IsInOutVariable(this XElement node)
        {
            return node.IsVariable() && node.Parent.IsInOutVars();
        }

        /// <summary>
        /// Determines whether the specified node local variable.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if variable local variable else false</returns>
        public static bool IsLocalVariable(this XElement node)
        {
            return node.IsVariable() && node.Parent.IsLocalVars();
        }

        /// <summary>
        /// Determines whether the specified node temporary variable.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if variable temp variable else false</returns>
        public static bool IsTempVariable(this XElement node)
        {
            return node.IsVariable() && node.Parent.IsTempVars();
        }

        /// <summary>
        /// Determines whether the specified node external variable.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if variable external variable else false</returns>
        public static bool IsExternalVariable(this XElement node)
        {
            return node.IsVariable() && node.Parent.IsExternalVars();
        }

        /// <summary>
        /// Determines whether the specified node global variable.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if variable global variable else false</returns>
        public static bool IsGlobalVariable(this XElement node)
        {
            return node.IsVariable() && node.Parent.IsGlobalVars();
        }

        /// <summary>
        /// Determines whether the specified node access variable.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if variable access variable else false</returns>
        public static bool IsAccessVariable(this XElement node)
        {
            return node.IsVariable() && node.Parent.IsAccessVars();
        }

        /// <summary>
        /// Returns pou type <see cref="pouType" />.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>Pou Type</returns>
        public static pouType Pou(this XElement node)
        {
            // A pou node returns itself wrapped before any parent is examined.
            if (node.IsPou())
                return new pouType(node);
            var parent = node.Parent;

            // Walks upward to the nearest enclosing pou; the null check covers a node that has no
            // parent at all.
            do
            {
                if (parent != null && parent.IsPou())
                    return new pouType(parent);
                parent = parent?.Parent;
            } while (parent != null);
            // Null means the node is not inside any pou.
            return null;
        }

        /// <summary>
        /// Determines whether the specified node input variables.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if input vars else false</returns>
        public static bool IsInputVars(this XElement node)
        {
            return node.Name.LocalName == "inputVars";
        }
        /// <summary>
        /// Determines whether the specified node interface.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if interface else false</returns>
        public static bool IsInterface(this XElement node)
        {
            return node.Name.LocalName == "interface";
        }
        /// <summary>
        /// Determines whether the specified node transition.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if transition else false</returns>
        public static bool IsTransition(this XElement node)
        {
            return node.Name.LocalName == "transition";
        }
        /// <summary>
        /// Determines whether the specified node action.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if action else false</returns>
        public static bool IsAction(this XElement node)
        {
            return node.Name.LocalName == "action";
        }
        /// <summary>
        /// Determines whether the specified node action block.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if action block else false</returns>
        public static bool IsActionBlock(this XElement node)
        {
            return node.Name.LocalName == "actionBlock";
        }
        /// <summary>
        /// Determines whether the specified node output variables.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if output vars else false</returns>
        public static bool IsOutputVars(this XElement node)
        {
            return node.Name.LocalName == "outputVars";
        }
        /// <summary>
        /// Determines whether the specified node in out variables.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if in out vars else false</returns>
        public static bool IsInOutVars(this XElement node)
        {
            return node.Name.LocalName == "inOutVars";
        }

        /// <summary>
        /// Determines whether the specified node local variables.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if local vars else false</returns>
        public static bool IsLocalVars(this XElement node)
        {
            return node.Name.LocalName == "localVars";
        }

        /// <summary>
        /// Determines whether the specified node temporary variables.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if temp vars else false</returns>
        public static bool IsTempVars(this XElement node)
        {
            return node.Name.LocalName == "tempVars";
        }

        /// <summary>
        /// Determines whether the specified node external variables.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if external vars else false</returns>
        public static bool IsExternalVars(this XElement node)
        {
            return node.Name.LocalName == "externalVars";
        }

        /// <summary>
        /// Determines whether the specified node global variables.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if global vars else false</returns>
        public static bool IsGlobalVars(this XElement node)
        {
            return node.Name.LocalName == "globalVars";
        }

        /// <summary>
        /// Determines whether the specified node access variables.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>True, if access vars else false</returns>
        public static bool IsAccessVars(this XElement node)
        {
            return node.Name.LocalName == "accessVars";
        }

        /// <summary>
        /// Finds the Element with the specified globalId in this hierarchy.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="globalId">The id of the desired node.</param>
        public static XElement FindVariableWithId(this XElement node, string globalId)
        {
            // Searches all descendants but never the node itself, and returns the first match in
            // document order; a null id matches a variable that has no globalId attribute.
            return node.Descendants(XName(node, PLCopen_CLASSModel_TagNames.VARIABLE_TYPE)).FirstOrDefault(element => element.Attribute("globalId")?.Value == globalId);
        }

        /// <summary>
        /// Finds the Element with the specified globalId in this hierarchy.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="globalId">The id of the desired node.</param>
        public static XElement FindPOUWithId(this XElement node, string globalId)
        {
            // The tag name is qualified with the node's namespace, so pou elements in another
            // namespace are not found.
            return node.Descendants(XName(node, PLCopen_CLASSModel_TagNames.POU_TYPE)).FirstOrDefault(element => element.Attribute("globalId")?.Value == globalId);
        }
       
        /// <summary>
        /// Returns the name of this object's PLCopen class by replacing "Vars" from the given tag name or the object's current tag name with an empty string.
        /// </summary>
        /// <param name="node">The PLCopen object.</param>
        /// <returns>The name of the corresponding vars-class.</returns>
        public static string VarClassName(this XElement node)
        {
            // Replaces every "Vars", not only a suffix, so "inputVars" gives "input" and
            // "accessVars" gives "access".
            return node.Name.LocalName.Replace("Vars", "");
        }

        /// <summary>
        /// Enumerates all variables of the interface.
        /// </summary>
        /// <param name="vinterface">The interface</param>
        /// <returns>All variables of the interface</returns>
        public static System.Collections.Generic.IEnumerable<IPLCopenWrapper> Vars(this interfaceType vinterface)
        {
            // A null interface yields an empty sequence instead of throwing.
            if (vinterface == null)
                yield break;
            // Only the first element of each group is read, so variables in a second inputVars
            // block are skipped.
            if (vinterface.inputVars.Exists)
            {
                var inputVars = vinterface.inputVars.First;
                if (inputVars.variable.Exists)
                {
                    foreach (var inVar in inputVars.variable)
                        yield return inVar;
                }
            }
            // The order of the groups fixes the output order: input, output, inOut, local, temp,
            // external, global, access.
            if (vinterface.outputVars.Exists)
            {
                var outVars = vinterface.outputVars.First;
                if (outVars.variable.Exists)
                {
                    foreach (var outVar in outVars.variable)
                        yield return outVar;
                }
            }
            if (vinterface.inOutVars.Exists)
            {
                var ioVariables = vinterface.inOutVars.First;
                if (ioVariables.variable.Exists)
                {
                    foreach (var ioVar in ioVariables.variable)
                        yield return ioVar;
                }
            }
            if (vinterface.localVars.Exists)
            {
                var localVars = vinterface.localVars.First;
                if (localVars.variable.Exists)
                {
                    foreach (var localVar in localVars.variable)
                        yield return localVar;
                }
            }
            if (vinterface.tempVars.Exists)
            {
                var tempVars = vinterface.tempVars.First;
                if (tempVars.variable.Exists)
                {
                    foreach (var tempVar in tempVars.variable)
                        yield return tempVar;
                }
            }
            if (vinterface.externalVars.Exists)
            {
                var externalVars = vinterface.externalVars.First;
                if (externalVars.variable.Exists)
                {
                    foreach (var externalVar in externalVars.variable)
                        yield return externalVar;
                }
            }
            if (vinterface.globalVars.Exists)
            {
                var globalVars = vinterface.globalVars.First;
                if (globalVars.variable.Exists)
                {
                    foreach (var globalVar in globalVars.variable)
                        yield return globalVar;
                }
            }
            // Last group, so an early yield break here only ends enumeration after all other
            // groups are done.
            if (!vinterface.accessVars.Exists) yield break;
            var accessVars = vinterface.accessVars.First;
            if (!accessVars.variable.Exists) yield break;
            foreach (var accessVar in accessVars.variable)
                yield return accessVar;
        }
    }
}
