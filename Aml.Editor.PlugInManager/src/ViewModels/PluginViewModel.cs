using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Aml.Editor.Plugin.Contracts;
using Aml.Editor.PlugInManager.Helper;
using Aml.Editor.PlugInManager.Loader;

namespace Aml.Editor.PlugInManager.ViewModels
{
    /// <summary>
    /// A plug-in the manager knows: installed, available from a source, or a newer version of one.
    /// It is stored in PlugInManager.xml and read from a store's Metadata.xml. Two entries with
    /// the same name are the same plug-in, whatever their versions.
    /// </summary>
    [DataContract]
    public class PluginViewModel : INotifyPropertyChanged
    {
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Author { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Owner { get; set; }

        /// <summary>
        /// The version as written, such as "1.2.0.0"; a leading "v" is allowed.
        /// </summary>
        [DataMember(Name = "Version")]
        public string VersionText { get; set; }

        /// <summary>
        /// The version, ordered as a version; 0.0 when none can be read.
        /// </summary>
        public Version Version
        {
            get { return System.Version.TryParse(this.VersionText?.TrimStart('v', 'V'), out var version) ? version : new Version(0, 0); }
            set { this.VersionText = value?.ToString(); }
        }

        /// <summary>
        /// The plug-in's assembly, or where a store or feed serves it.
        /// </summary>
        [DataMember]
        public string FilePath { get; set; }

        /// <summary>
        /// The folder the plug-in was installed into, removed with it.
        /// </summary>
        [DataMember]
        public string DirPath { get; set; }

        /// <summary>
        /// The folder the plug-in was last downloaded to.
        /// </summary>
        [DataMember]
        public string DownloadFolder { get; set; }

        [DataMember]
        public PluginSourceViewModel Source { get; set; }

        [DataMember]
        public bool IsInstalled { get; set; }

        [DataMember]
        public bool MarkedToDelete { get; set; }

        [DataMember]
        public bool MarkedToUpdate { get; set; }

        /// <summary>
        /// A newer version of this plug-in that a source offers.
        /// </summary>
        [DataMember]
        public PluginViewModel NewVersion { get; set; }

        /// <summary>
        /// The installed version that this one replaces.
        /// </summary>
        public PluginViewModel OldVersion { get; set; }

        public bool IsAvailable { get; set; }

        public bool IsUpdate => this.NewVersion != null;

        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                if (this._isSelected == value)
                    return;
                this._isSelected = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsSelected)));
            }
        }

        /// <summary>
        /// The loaded plug-in and its metadata, for an installed plug-in.
        /// </summary>
        public (IAMLEditorPlugin plugin, IAMLEditorPluginMetadata metadata) Plugin { get; set; }

        public static PluginViewModel CreateFromPluginInspector(FileSystemPlugInInspector.PlugInInfo info)
        {
            return new PluginViewModel
            {
                Name = info.Name,
                Author = info.Author,
                Description = info.Description,
                Owner = info.Owner,
                VersionText = info.Version,
                FilePath = info.FilePath
            };
        }

        public static IEnumerable<PluginViewModel> CreateFromPlugin(IEnumerable<(IAMLEditorPlugin plugin, IAMLEditorPluginMetadata metadata)> plugins)
        {
            return plugins.Select(p => new PluginViewModel
            {
                Name = p.metadata?.DisplayName ?? p.plugin.DisplayName,
                Author = p.metadata?.Author,
                Description = p.metadata?.Description,
                FilePath = p.plugin.GetType().Assembly.Location,
                Version = p.plugin.GetType().Assembly.GetName().Version,
                IsInstalled = true,
                Plugin = p
            });
        }

        /// <summary>
        /// Takes the description that a Metadata.xml beside the plug-in's assembly gives, if any.
        /// </summary>
        public void ReadMetadataFromFile()
        {
            if (string.IsNullOrEmpty(this.FilePath))
                return;
            var metadata = XmlReaderWriter.ReadObject<PluginViewModel>(Path.Combine(Path.GetDirectoryName(this.FilePath) ?? "", "Metadata.xml"));
            if (metadata == null)
                return;
            this.Name = metadata.Name ?? this.Name;
            this.Author = metadata.Author ?? this.Author;
            this.Description = metadata.Description ?? this.Description;
            this.Owner = metadata.Owner ?? this.Owner;
            this.VersionText = metadata.VersionText ?? this.VersionText;
        }

        public bool IsNewVersionAvailable(PluginViewModel plugin)
        {
            return plugin.Version > this.Version;
        }

        public override bool Equals(object obj)
        {
            return obj is PluginViewModel plugin && plugin.Name == this.Name;
        }

        public override int GetHashCode()
        {
            return this.Name?.GetHashCode() ?? 0;
        }
    }
}
