using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Aml.Engine.PLCopen
{
    /// <summary>
    /// Knows, for each tag of <see cref="PLCopen_CLASSModel_TagNames"/>, how to wrap an element:
    /// with the wrapper class whose tag it is, with <see cref="variablesType"/> for a variable
    /// group, else with a plain <see cref="PLCopenWrapper"/>.
    /// </summary>
    public class PLCopenTypeDictionary
    {
        readonly Dictionary<string, Func<XElement, PLCopenWrapper>> _creators = new Dictionary<string, Func<XElement, PLCopenWrapper>>();

        PLCopenTypeDictionary()
        {
            var wrapperTypes = typeof(PLCopenWrapper).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(PLCopenWrapper)) && !t.IsAbstract && !t.IsGenericType)
                .ToDictionary(PLCopen_CLASSModel_TagNames.TagName);
            var tags = typeof(PLCopen_CLASSModel_TagNames).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.IsLiteral).Select(f => (string)f.GetRawConstantValue());
            foreach (string tag in tags)
            {
                if (!wrapperTypes.TryGetValue(tag, out Type type))
                    type = tag.EndsWith("Vars") ? typeof(variablesType) : typeof(PLCopenWrapper);
                _creators[tag] = node => (PLCopenWrapper)Activator.CreateInstance(type, node);
            }
        }

        /// <summary>
        /// Gets the one instance.
        /// </summary>
        public static PLCopenTypeDictionary Instance { get; } = new PLCopenTypeDictionary();

        /// <summary>
        /// Gets the creator of the wrapper for a tag; false for a tag it does not know.
        /// </summary>
        public bool TryGetCreator(string localName, out Func<XElement, PLCopenWrapper> creator)
        {
            return _creators.TryGetValue(localName, out creator);
        }
    }
}
