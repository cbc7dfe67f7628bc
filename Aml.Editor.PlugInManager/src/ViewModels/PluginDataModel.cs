/*
 * Holds the plugin manager's serializable state: the managed plugins, the configured plugin
 * sources and the selected source, which is persisted by its name. PluginDataInitializer fills in
 * defaults, either for a fresh model or for one whose members were deserialized, and rebinds the
 * selection to an instance in the source list. Reading and downloading pick a path from each
 * source's location: an absolute file URI goes to a NuGet feed or a directory scan, while any
 * other URI needs an internet connection and goes to the GitHub inspector for the system source or
 * to NuGet for the public source. Inspector failure reports are shown in message boxes, and
 * property changes are raised for WPF bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Aml.Editor.PlugInManager.Loader;

namespace Aml.Editor.PlugInManager.ViewModels
{
    [DataContract]
    public class PluginDataModel : INotifyPropertyChanged
    {
        private int _selectedIndex;
        private PluginSourceViewModel _selectedSource;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no source list, creates the three built-in sources and selects AllSources.
        /// Otherwise each missing built-in source is inserted at index 0, Public first and All
        /// last, so the list ends up starting All, System, Public ahead of the other sources. The
        /// selection is then looked up again by name; a name with no match leaves SelectedSource
        /// null. ManagedPlugIns is created only when it is still null.
        /// </summary>
        public void PluginDataInitializer()
        {
            if (this.PlugInSources == null)
            {
                this.PlugInSources = new ObservableCollection<PluginSourceViewModel>()
                                         {
                                             PluginSourceViewModel.AllSources, PluginSourceViewModel.SystemSource,
                                             PluginSourceViewModel.PublicSource
                                         };
                this.SelectedSource = PluginSourceViewModel.AllSources;
            }
            else
            {
                this.AddPlugInSource(PluginSourceViewModel.PublicSource);
                this.AddPlugInSource(PluginSourceViewModel.SystemSource);
                this.AddPlugInSource(PluginSourceViewModel.AllSources);
                this.SelectedSource = !string.IsNullOrEmpty(this.SelectedPluginSourceName)
                                          ? this.PlugInSources.FirstOrDefault(
                                              s => s.Name == this.SelectedPluginSourceName)
                                          : PluginSourceViewModel.AllSources;
            }
            if (this.ManagedPlugIns == null)
            {
                this.ManagedPlugIns = new List<PluginViewModel>();
            }
        }

        /// <summary>
        /// Serialized; set to an empty list by PluginDataInitializer when null.
        /// </summary>
        [DataMember]
        public List<PluginViewModel> ManagedPlugIns { get; set; }

        [DataMember]
        public ObservableCollection<PluginSourceViewModel> PlugInSources { get; set; }

        /// <summary>
        /// Not a data member, so it is not persisted.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this._selectedIndex;
            }
            set
            {
                if (this._selectedIndex == value)
                {
                    return;
                }
                this._selectedIndex = value;
                this.RaisePropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Persists the selection by name rather than as an object. DataContractSerializer assigns
        /// members that have no Order alphabetically, so PlugInSources is set before this setter
        /// looks the name up in it; a name that matches no source sets SelectedSource to null.
        /// </summary>
        [DataMember]
        public string SelectedPluginSourceName
        {
            get
            {
                return this.SelectedSource?.Name;
            }
            set
            {
                this.SelectedSource = this.PlugInSources.FirstOrDefault(s => s.Name == value);
            }
        }

        public PluginSourceViewModel SelectedSource
        {
            get
            {
                return this._selectedSource;
            }
            set
            {
                if (this._selectedSource == value)
                {
                    return;
                }
                this._selectedSource = value;
                this.RaisePropertyChanged("SelectedSource");
            }
        }

        /// <summary>
        /// Builds a new filtered sequence on every get, so bindings see changes to IsActive only
        /// after a PropertyChanged for this property, which UpdateSource raises.
        /// </summary>
        public ICollectionView ActivePlugInSources
        {
            get
            {
                return CollectionViewSource.GetDefaultView(
                    this.PlugInSources.Where(p => p.IsActive));
            }
        }

        /// <summary>
        /// Asks wininet whether the machine reports an internet connection; the connection flags
        /// written to the out parameter are discarded, and the reserved argument must be 0.
        /// </summary>
        public static bool CheckNet
        {
            get
            {
                int description;
                return NativeMethods.InternetGetConnectedState(
                    out description, 0);
            }
        }

        /// <summary>
        /// Copies the plugin's assemblies from the source directory into downloadFolder. On
        /// failure, any non-empty report is shown and false is returned; on success the plugin's
        /// metadata is read from the copied files.
        /// </summary>
        internal bool DownloadFromFileSystem(PluginSourceViewModel source, PluginViewModel plugin, string downloadFolder)
        {
            object report;
            if (!FileSystemPlugInInspector.CopyAssembliesForPlugIn(source.SourceLocation, plugin, downloadFolder, out report))
            {
                if (!string.IsNullOrEmpty(report?.ToString()))
                {
                    Dispatcher.CurrentDispatcher.Invoke(() => MessageBox.Show(
                        report.ToString(), "PlugIn Manager", MessageBoxButton.OK, MessageBoxImage.Asterisk));
                }
                return false;
            }

            plugin.ReadMetadataFromFile();
            return true;
        }

        /// <summary>
        /// A location that is not an absolute URI fails at once. File URIs are handled without a
        /// connectivity check. Network URIs need CheckNet; IsSystem is tested before IsPublic, so a
        /// source with both flags uses the GitHub path, and a source with neither returns false.
        /// </summary>
        internal bool DownloadFromSource(PluginSourceViewModel source, PluginViewModel plugin, string downloadFolder)
        {
            Uri uri;
            if (!Uri.TryCreate(source.SourceLocation, UriKind.Absolute, out uri))
            {
                return false;
            }

            if (uri.Scheme == Uri.UriSchemeFile)
            {
                return source.IsNugetFeed(uri) ? this.DownloadFromNuget(source, uri, plugin, downloadFolder) : 
                    this.DownloadFromFileSystem(source, plugin, downloadFolder);
            }

            if (!CheckNet)
            {
                return false;
            }

            if (source.IsSystem)
            {
                return this.DownloadFromSystem(source, uri, plugin, downloadFolder);
            }
            return source.IsPublic && this.DownloadFromNuget(source, uri, plugin, downloadFolder);
        }

        /// <summary>
        /// An explicit updatedSource takes priority over the selection. With AllSources selected,
        /// every active source except the IsAll entry is read while Aggregate runs. For example,
        /// with All, System and Public active, the result is System's plugins followed by Public's.
        /// </summary>
        internal IEnumerable<PluginViewModel> ReadAvailablePlugIns(PluginSourceViewModel updatedSource = null)
        {
            if (updatedSource != null)
            {
                return this.ReadFromSource(updatedSource);
            }
            if (this.SelectedSource == null)
            {
                return Enumerable.Empty<PluginViewModel>();
            }
            if (!this.SelectedSource.Equals(PluginSourceViewModel.AllSources))
            {
                return this.ReadFromSource(this.SelectedSource);
            }
            return ActivePlugInSources.Cast<PluginSourceViewModel>().Where(
                source => !source.IsAll).Aggregate(
                    Enumerable.Empty<PluginViewModel>(),
                    (current, source) =>
                    current.Concat(this.ReadFromSource(source)));
        }

        /// <summary>
        /// Makes bindings fetch ActivePlugInSources again, which rebuilds the filter over
        /// PlugInSources.
        /// </summary>
        internal void UpdateSource()
        {
            this.RaisePropertyChanged("ActivePlugInSources");
        }

        /// <summary>
        /// Inserting at the front keeps the built-in sources ahead of user-added ones; Contains
        /// prevents duplicates.
        /// </summary>
        void AddPlugInSource(PluginSourceViewModel source)
        {
            if (!this.PlugInSources.Contains(source))
            {
                this.PlugInSources.Insert(0, source);
            }
        }

        /// <summary>
        /// Shows the inspector's report only when its string form is non-empty, then returns false.
        /// </summary>
        bool DownloadFromNuget(PluginSourceViewModel source, Uri uri, PluginViewModel plugin, string downloadFolder)
        {
            object report;
            if (NugetPluginInspector.DownloadPlugIn(uri, plugin, downloadFolder, out report))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(report?.ToString()))
            {
                Dispatcher.CurrentDispatcher.Invoke(() => MessageBox.Show(
                    report.ToString(), "PlugIn Manager", MessageBoxButton.OK, MessageBoxImage.Asterisk));
            }
            return false;
        }

        /// <summary>
        /// Creates a GitHub inspector for the source URI and downloads into downloadFolder; a
        /// non-empty report is shown only when the download fails.
        /// </summary>
        bool DownloadFromSystem(PluginSourceViewModel source, Uri uri, PluginViewModel plugin, string downloadFolder)
        {
            string report;
            var inspector = new GitHubPluginInspector(uri);
            if (inspector.DownloadPlugIn(plugin, downloadFolder, out report))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(report))
            {
                Dispatcher.CurrentDispatcher.Invoke(() => MessageBox.Show(
                    report, "PlugIn Manager", MessageBoxButton.OK, MessageBoxImage.Asterisk));
            }
            return false;
        }

        void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Checks the original location string as a directory path. The scan's report is discarded.
        /// Every plugin found is tagged with its source, marked available and has its metadata read
        /// from file.
        /// </summary>
        IEnumerable<PluginViewModel> ReadFromFileSystem(PluginSourceViewModel source)
        {
            if (!Directory.Exists(source.SourceLocation))
            {
                return Enumerable.Empty<PluginViewModel>();
            }
            var result =
                FileSystemPlugInInspector.ScanAssembliesForExportedPlugInType(source.SourceLocation, out _).Select(
                    PluginViewModel.CreateFromPluginInspector).ToList();
            result.ForEach(
                p =>
                {
                    p.Source = source;
                    p.IsAvailable = true;
                    p.ReadMetadataFromFile();
                });
            return result;
        }

        /// <summary>
        /// The inspector's report is ignored here, unlike in the download path.
        /// </summary>
        IEnumerable<PluginViewModel> ReadFromNuget(PluginSourceViewModel source, Uri uri)
        {
            string report;
            var result = NugetPluginInspector.ReadPlugIns(uri, out report);
            result.ForEach(
                p =>
                {
                    p.Source = source;
                    p.IsAvailable = true;
                });
            return result;
        }

        /// <summary>
        /// Uses the same routing rules as DownloadFromSource. Invalid locations, a missing
        /// connection and sources that are neither system nor public all yield an empty sequence
        /// instead of false.
        /// </summary>
        IEnumerable<PluginViewModel> ReadFromSource(PluginSourceViewModel source)
        {
            Uri uri;
            if (!Uri.TryCreate(source.SourceLocation, UriKind.Absolute, out uri))
            {
                return Enumerable.Empty<PluginViewModel>();
            }
            if (uri.Scheme == Uri.UriSchemeFile)
            {
                return source.IsNugetFeed(uri) ? 
                    this.ReadFromNuget(source, uri) : this.ReadFromFileSystem(source);
            }
            if (!CheckNet)
            {
                return Enumerable.Empty<PluginViewModel>();
            }
            if (source.IsSystem)
            {
                return ReadFromSystem(source, uri);
            }
            if (!source.IsPublic)
            {
                return Enumerable.Empty<PluginViewModel>();
            }
            return ReadFromNuget(source, uri);
        }

        /// <summary>
        /// A non-empty report is shown whether or not plugins were returned, and the returned
        /// plugins are still tagged with the source and marked available.
        /// </summary>
        IEnumerable<PluginViewModel> ReadFromSystem(PluginSourceViewModel source, Uri uri)
        {
            string report;
            var inspector = new GitHubPluginInspector(uri);
            var result = inspector.ReadPlugIns(out report);
            if (!string.IsNullOrEmpty(report))
            {
                MessageBox.Show(
                    report, "PlugIn Manager", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            result.ForEach(
                p =>
                {
                    p.Source = source;
                    p.IsAvailable = true;
                });
            return result;
        }

        #region Nested type: NativeMethods

        /// <summary>
        /// P/Invoke declaration used only by CheckNet.
        /// </summary>
        public class NativeMethods
        {
            [DllImport("wininet.dll")]
            internal static extern bool InternetGetConnectedState(out int Description, int ReservedValue);
        }

        #endregion
    }
}
