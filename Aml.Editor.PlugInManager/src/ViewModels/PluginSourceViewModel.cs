using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Octokit;

namespace Aml.Editor.PlugInManager.ViewModels
{
    /// <summary>
    /// A place plug-ins come from: a folder, a NuGet feed folder, the system store or a public
    /// NuGet feed. Two sources with the same name and location are the same source.
    /// </summary>
    [DataContract]
    public class PluginSourceViewModel : INotifyPropertyChanged
    {
        private bool _isActive;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the user asks for the plug-ins of this source.
        /// </summary>
        public event EventHandler UpdateSource;

        /// <summary>
        /// Stands for every active source.
        /// </summary>
        public static PluginSourceViewModel AllSources { get; } = new PluginSourceViewModel { Name = "All", SourceLocation = "", IsActive = true };

        /// <summary>
        /// The system plug-in store, reached through its API root.
        /// </summary>
        public static PluginSourceViewModel SystemSource { get; } = new PluginSourceViewModel { Name = "System", SourceLocation = GitHubClient.GitHubApiUrl.ToString(), IsActive = true };

        /// <summary>
        /// The public NuGet feed of plug-ins.
        /// </summary>
        public static PluginSourceViewModel PublicSource { get; } = new PluginSourceViewModel { Name = "Public", SourceLocation = "https://plugins.example/v3/index.json", IsActive = true };

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string SourceLocation { get; set; }

        [DataMember]
        public bool IsActive
        {
            get { return this._isActive; }
            set
            {
                if (this._isActive == value)
                    return;
                this._isActive = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsActive)));
            }
        }

        public bool IsAll => this.Equals(AllSources);

        public bool IsSystem => this.Equals(SystemSource);

        public bool IsPublic => this.Equals(PublicSource);

        /// <summary>
        /// A folder is a NuGet feed when it holds packages; a remote location always is one.
        /// </summary>
        public bool IsNugetFeed(Uri uri)
        {
            return !uri.IsFile || (Directory.Exists(uri.LocalPath) && Directory.EnumerateFiles(uri.LocalPath, "*.nupkg", SearchOption.AllDirectories).Any());
        }

        public void RaiseUpdateSource()
        {
            this.UpdateSource?.Invoke(this, EventArgs.Empty);
        }

        public override bool Equals(object obj)
        {
            return obj is PluginSourceViewModel source && source.Name == this.Name && source.SourceLocation == this.SourceLocation;
        }

        public override int GetHashCode()
        {
            return (this.Name ?? "").GetHashCode() ^ (this.SourceLocation ?? "").GetHashCode();
        }
    }
}
