using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AML.Editor.API
{
    /// <summary>
    ///     Defines a set of name/value pairs that contain configuration settings for AML Editor.
    /// </summary>
    public class AMLEditorSettings
    {
        private readonly Dictionary<string, AMLEditorSettingsSection> _sections;
        /// <summary>
        ///     Initializes a new instance of the <see cref="AMLEditorSettings" /> class.
        /// </summary>
        internal AMLEditorSettings()
        {
            _sections = new Dictionary<string, AMLEditorSettingsSection>();
        }
        /// <summary>
        ///     Gets the <see cref="Sections" /> collection that contains all sections in current
        ///     <see cref="AMLEditorSettings" /> collection.
        /// </summary>
        public ReadOnlyDictionary<string, AMLEditorSettingsSection> Sections =>
            new ReadOnlyDictionary<string, AMLEditorSettingsSection>(_sections);
        /// <summary>
        ///     Gets a <see cref="AMLEditorSettingsSection" /> element of the Settings collection.
        /// </summary>
        /// <param name="key">A <see cref="System.String" /> object that is the section key.</param>
        /// <returns>This property returns <see cref="AMLEditorSettingsSection" /> object where the key matches the parameter.</returns>
        public AMLEditorSettingsSection this[string key]
        {
            get
            {
                // A missing key yields null rather than throwing, so callers must check the
                // result; a null key still throws from the dictionary.
                _sections.TryGetValue(key, out var section);
                return section;
            }
        }
        /// <summary>
        ///     Adds a new settings section to the collection.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        internal AMLEditorSettingsSection AddSection(string name)
        {
            var section = new AMLEditorSettingsSection(name);
            // The indexer assignment means a repeated name replaces the earlier section and its
            // settings instead of throwing.
            _sections[name] = section;
            return section;
        }
    }
}
