using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AML.Editor.API
{
    /// <summary>
    ///     Represents a section of AML Editor configuration settings.
    /// </summary>
    public class AMLEditorSettingsSection
    {
        private readonly Dictionary<string, object> _settings;
        /// <summary>
        ///     Initializes a new instance of the <see cref="AMLEditorSettingsSection" /> class.
        /// </summary>
        internal AMLEditorSettingsSection(string key)
        {
            Key = key;
            _settings = new Dictionary<string, object>();
        }
        /// <summary>
        ///     Gets the section's name.
        /// </summary>
        public string Key { get; }
        /// <summary>
        ///     Adds a new setting entry to the collection.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        internal void AddSetting(string key, object value)
        {
            // A repeated key overwrites the earlier value without error.
            _settings[key] = value;
        }
        /// <summary>
        ///     Gets a <see cref="object" /> entry of the section settings.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object this[string key]
        {
            get
            {
                // An absent key returns null, which cannot be told apart from a setting stored
                // with a null value.
                _settings.TryGetValue(key, out var setting);
                return setting;
            }
        }
        /// <summary>
        ///     Gets a <see cref="ReadOnlyDictionary{TKey, TValue}" /> instance that contains settings entries.
        /// </summary>
        public ReadOnlyDictionary<string, object> Settings =>
            new ReadOnlyDictionary<string, object>(_settings);
    }
}
