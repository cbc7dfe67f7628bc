using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Aml.Editor.Plugin.Contracts;
using Aml.Editor.PlugInManager.Helper;
using Aml.Editor.PlugInManager.Loader;
using Aml.Editor.PlugInManager.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Diagnostics.CodeAnalysis;

namespace Aml.Editor.PlugInManager.ViewModels
{
    public class PluginManagerViewModel : ViewModelBase
    {
        /// <summary>
        /// The User directory of the AutomationMLEditor
        /// </summary>
        internal static readonly string AutomationMLEditorUserApplicationDataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AutomationMLEditor");

        /// <summary>
        /// The cache directory for the PlugIns
        /// </summary>
        internal static readonly string PlugInCache = Path.Combine(AutomationMLEditorUserApplicationDataFolder, "PlugInsCache");

        /// <summary>
        /// The file to store the PlugIns informations.
        /// </summary>
        internal static readonly string PluginManagerFile = Path.Combine(AutomationMLEditorUserApplicationDataFolder, "PlugInManager.xml");

        /// <summary>
        /// Semaphore
        /// </summary>
        private static readonly object sourceaccess = new object();

        /// <summary>
        /// The Singleton-Instance of the PlugInManager
        /// </summary>
        private static PluginManagerViewModel _instance;

        /// <summary>
        /// The data model with the PlugIns informations
        /// </summary>
        private static PluginDataModel _pluginData;

        /// <summary>
        /// The Command to edit the Source List
        /// </summary>
        private RelayCommand _editSourceListCommand;

        /// <summary>
        /// A flag to describe if Plugins are installed
        /// </summary>
        private bool _hasPlugins;

        /// <summary>
        /// The commend to install a PlugIn
        /// </summary>
        private RelayCommand _installCommand;

        /// <summary>
        /// Helper to search for PlugIns
        /// </summary>
        private NotifyTaskCompletion<bool> _pluginsSearching;

        /// <summary>
        /// The Model with the Sources
        /// </summary>
        private PluginSourceEditViewModel _pluginSourceEditModel;

        /// <summary>
        /// A Flag to indicate that the PlugIns are updated
        /// </summary>
        private bool _pluginsUpdated;

        /// <summary>
        /// The command to remove a PlugIn
        /// </summary>
        private RelayCommand _removeCommand;

        /// <summary>
        /// The List of selected Plugins
        /// </summary>
        private ObservableCollection<PluginViewModel> _selectedPlugins;

        /// <summary>
        /// The Command to start the Plugin dialog
        /// </summary>
        private RelayCommand _startPluginManagerDialogCommand;

        /// <summary>
        /// The Command to start the Plugin Update
        /// </summary>
        private RelayCommand _updateCommand;

        /// <summary>
        /// Static constructor: reads the stored PlugIn informations and applies pending removals and updates
        /// </summary>
        static PluginManagerViewModel()
        {
            // The settings file and the plug-in folders live below this folder, so it must exist
            // first.
            if (!Directory.Exists(AutomationMLEditorUserApplicationDataFolder))
                Directory.CreateDirectory(AutomationMLEditorUserApplicationDataFolder);

            // nothing to do in a temporary domain
            if (AppDomain.CurrentDomain.FriendlyName.StartsWith("TempDomain"))
                return;

            if (File.Exists(PluginManagerFile))
            {
                // A file that reads as null is replaced by an empty model.
                _pluginData = XmlReaderWriter.ReadObject<PluginDataModel>(PluginManagerFile) ?? new PluginDataModel();
                if (_pluginData.ManagedPlugIns != null)
                {
                    // Removals must run before updates. Each Where is lazy and is only
                    // materialised inside the called method. UninstallPlugIns drops old versions,
                    // which PostUpdateAction also flags MarkedToUpdate, and it re-adds their new
                    // versions. The update filter then sees only the new versions.
                    UninstallPlugIns(_pluginData.ManagedPlugIns.Where(p => p.MarkedToDelete));
                    UpdatePlugIns(_pluginData.ManagedPlugIns.Where(p => p.MarkedToUpdate));
                }
            }
            else
            {
                _pluginData = new PluginDataModel();
            }

            _pluginData.PluginDataInitializer();
            // The pending markers are applied once: removed entries are gone and updates are no
            // longer marked, so rewriting the file keeps the records without carrying either over.
            XmlReaderWriter.WriteObject(PluginManagerFile, _pluginData);
        }

        /// <summary>
        /// Private constructor for the Singleton
        /// </summary>
        private PluginManagerViewModel()
        {
            InitPlugins();
        }

        /// <summary>
        /// The loaded plug-ins behind Plugins
        /// </summary>
        private ObservableCollection<(IAMLEditorPlugin plugin, IAMLEditorPluginMetadata metadata)> _plugins { get; set; }

        /// <summary>
        /// The Singleton-Instance for usage outside.
        /// </summary>
        public static PluginManagerViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PluginManagerViewModel();
                return _instance;
            }
        }

        /// <summary>
        /// The Folder where PlugIns are located
        /// </summary>
        public static string PlugInFolder => Path.Combine(AutomationMLEditorUserApplicationDataFolder, "PlugIns");

        /// <summary>
        /// The Command to start the PlugIn Dialog
        /// </summary>
        public static RelayCommand StartPluginManagerDialog => Instance._startPluginManagerDialogCommand ?? (Instance._startPluginManagerDialogCommand = new RelayCommand(Instance.StartPluginManagerDialogExecute, true));

        /// <summary>
        /// All installed PlugIns
        /// </summary>
        public ObservableCollection<(IAMLEditorPlugin plugin, IAMLEditorPluginMetadata metadata)> AllInstalledPlugins
        {
            // Each read builds a new collection from Plugins followed by DefaultPlugins. Changes
            // to it do not reach either source.
            get { return new ObservableCollection<(IAMLEditorPlugin plugin, IAMLEditorPluginMetadata metadata)>(Plugins.Concat(DefaultPlugins));}
        }

        /// <summary>
        /// The Available PlugIns
        /// </summary>
        public ICollectionView AvailablePlugIns
        {
            get
            {
                // This getter has side effects. Reading it can start a background search, and
                // IsAvailableSelected reads it too.
                if (HasAvailablePlugIns)
                    return CollectionViewSource.GetDefaultView(
                        _pluginData.ManagedPlugIns.Where(p => p.IsAvailable)
                            .Where(x => x.Source!=null && x.Source.IsActive));
                // While a search or download is running, an empty view is returned. The task
                // raises AvailablePlugIns when it finishes, and bindings then read it again.
                if ((PluginsSearching != null) && (PluginsSearching.IsNotCompleted || PluginsSearching.IsRunning))
                    return CollectionViewSource.GetDefaultView(new List<PluginViewModel>());
                if (_pluginsUpdated)
                    return CollectionViewSource.GetDefaultView(new List<PluginViewModel>());

                // The flag allows at most one automatic search per instance. Later reads with no
                // available plug-ins return an empty view instead of searching again.
                _pluginsUpdated = true;
                GetAvailablePlugIns();
                return CollectionViewSource.GetDefaultView(new List<PluginViewModel>());
            }
        }


        /// <summary>
        /// Default Plugins, mainly for testing the plugInmanager
        /// </summary>
        public ObservableCollection<(IAMLEditorPlugin plugin, IAMLEditorPluginMetadata metadata)> DefaultPlugins { get; set; }

        /// <summary>
        /// The command to start the dialog to edit the plugin-sources
        /// </summary>
        public RelayCommand EditSourceListCommand
        {
            get { return _editSourceListCommand ?? (_editSourceListCommand = new RelayCommand(EditSourceListCommandExecute, EditSourceListCommandCanExecute)); }
        }

        /// <summary>
        /// A flag to check whether available plugins are managed
        /// </summary>
        public bool HasAvailablePlugIns => _pluginData.ManagedPlugIns.Any(p => p.IsAvailable);

        /// <summary>
        /// A flag to check whether installed plugins are managed
        /// </summary>
        public bool HasInstalledPlugIns => _pluginData.ManagedPlugIns.Any(p => p.IsInstalled);

        /// <summary>
        /// A flag to check whether plugins are installed
        /// </summary>
        public bool HasPlugins
        {
            get { return _hasPlugins; }
            set
            {
                _hasPlugins = value;
                RaisePropertyChanged(() => HasPlugins);
                // The two derived lists are re-raised so bindings on them refresh together with
                // the flag.
                RaisePropertyChanged(() => LoadedPlugins);
                RaisePropertyChanged(() => LoadedDefaultPlugins);
            }
        }

        /// <summary>
        /// A flag to check whether updated plugins are managed
        /// </summary>
        public bool HasUpdatedPlugIns => _pluginData.ManagedPlugIns.Any(p => p.IsUpdate);

        /// <summary>
        /// The Command of the Install Button
        /// </summary>
        public RelayCommand InstallCommand
        {
            get { return _installCommand ?? (_installCommand = new RelayCommand(InstallExecute, InstallCanExecute)); }
        }

        /// <summary>
        /// All installed PlugIns
        /// </summary>
        public ICollectionView InstalledPlugins
        {
            // Each read wraps a new query, so the view reflects ManagedPlugIns as of that read.
            get { return CollectionViewSource.GetDefaultView(_pluginData.ManagedPlugIns.Where(p => p.IsInstalled)); }
        }

        /// <summary>
        /// A flag to determine wether the available PlugIns are selected
        /// </summary>
        public bool IsAvailableSelected
        {
            get
            {
                return AvailablePlugIns != null && AvailablePlugIns.OfType<PluginViewModel>().Any(p => p.IsSelected);
            }
        }

        /// <summary>
        /// A flag to determine wether the installed PlugIns are selected
        /// </summary>
        public bool IsInstalledSelected
        {
            get
            {
                return InstalledPlugins != null && InstalledPlugins.OfType<PluginViewModel>().Any(p => p.IsSelected);
            }
        }

        /// <summary>
        /// A flag to determine wether the updated PlugIns are selected
        /// </summary>
        public bool IsUpdatedSelected
        {
            get
            {
                return UpdatedPlugIns != null && UpdatedPlugIns.OfType<PluginViewModel>().Any(p => p.IsSelected);
            }
        }

        /// <summary>
        /// A IList of all Loaded Default Plugins
        /// </summary>
        public IList<IAMLEditorPlugin> LoadedDefaultPlugins => DefaultPlugins.Select(p => p.plugin).ToList();

        /// <summary>
        /// A IList of all Loaded Plugins
        /// </summary>
        public IList<IAMLEditorPlugin> LoadedPlugins => Plugins.Select(p=> p.plugin).ToList();
 

        /// <summary>
        /// The model with the plugin informations.
        /// </summary>
        public PluginDataModel PluginList
        {
            get { return _pluginData; }
            set { _pluginData = value; }
        }

        /// <summary>
        /// The Plugin-Manager View
        /// </summary>
        public PluginManagerView PluginManagerView { get; private set; }

        /// <summary>
        /// A List of available PlugIns
        /// </summary>
        public ObservableCollection<(IAMLEditorPlugin plugin, IAMLEditorPluginMetadata metadata)> Plugins
        {
            get { return _plugins; }
            set
            {
                _plugins = value;
                RaisePropertyChanged(() => Plugins);
            }
        }

        /// <summary>
        /// The Task that checks for PlugIns
        /// </summary>
        public NotifyTaskCompletion<bool> PluginsSearching
        {
            get { return _pluginsSearching; }
            private set
            {
                if (_pluginsSearching != null)
                    _pluginsSearching.PropertyChanged -= PluginsSearchingStatusChanged;
                _pluginsSearching = value;
                if (_pluginsSearching != null)
                    _pluginsSearching.PropertyChanged += PluginsSearchingStatusChanged;
                RaisePropertyChanged(() => PluginsSearching);
            }
        }

        /// <summary>
        /// The Command to remove a PlugIn
        /// </summary>
        public RelayCommand RemoveCommand
        {
            get { return _removeCommand ?? (_removeCommand = new RelayCommand(RemoveExecute, RemoveCanExecute)); }
        }

        /// <summary>
        /// The List of selected Plugins
        /// </summary>
        public ObservableCollection<PluginViewModel> SelectedPlugins => _selectedPlugins ?? (_selectedPlugins = new ObservableCollection<PluginViewModel>());

        /// <summary>
        /// The Command to start the PlugIn update
        /// </summary>
        public RelayCommand UpdateCommand
        {
            get { return _updateCommand ?? (_updateCommand = new RelayCommand(UpdateExecute, UpdateCanExecute)); }
        }

        /// <summary>
        /// All updated PlugIns
        /// </summary>
        public ICollectionView UpdatedPlugIns
        {
            // Only entries whose source exists and is active are offered as updates.
            get { return CollectionViewSource.GetDefaultView(_pluginData.ManagedPlugIns.Where(p => p.IsUpdate)
                .Where(x=>x.Source!=null && x.Source.IsActive)); }
        }

        /// <summary>
        /// Ist the Assembly a Dependency of a Deleted PlugIn
        /// </summary>
        /// <param name="assemblyPath">the filepath of the assembly</param>
        /// <returns>True, If it is a Dependency of a marked to delete PlugIn, otherwise False</returns>
        public static bool IsAssemblyOfUnUsedPlugin(string assemblyPath)
        {
            if (string.IsNullOrEmpty(assemblyPath))
                return false;
            // An assembly matches when its path contains the directory of a plug-in marked for
            // deletion. For example, C:\P\A\dep.dll matches a plug-in at C:\P\A\a.dll. A null
            // _pluginData or ManagedPlugIns yields false.
            return _pluginData?.ManagedPlugIns?.Where(f => !string.IsNullOrEmpty(f.FilePath))
                .Any(p => (assemblyPath.Contains(Path.GetDirectoryName(p.FilePath) ?? string.Empty)) && p.MarkedToDelete) ??
                   false;

        }

        /// <summary>
        /// Creates a PlugIn name for the plugin manager
        /// </summary>
        /// <remarks>The problem with the default, null is: it cannot be parsed in xaml and for that it is set to 'undefined'</remarks>
        /// <param name="name">The PlugIn Name</param>
        /// <returns>A parsed PlugIn Name</returns>
        public static string PluginName(string name)
        {
            if (string.IsNullOrEmpty(name))
                name = "undefined";
            // Null or empty names become "undefined". For example, "My Plugin (v1)" becomes
            // "My_Plugin__v1_".
            return name.Replace(' ', '_').Replace('-', '_').Replace('(', '_').Replace(')', '_').Replace(':', '_');
        }

        /// <summary>
        /// Notifier for plugin deletion
        /// </summary>
        public static event EventHandler<IAMLEditorPlugin> PluginDeletedEvent;
        /// <summary>
        /// Tells the PlugIn Manager to show the window
        /// </summary>
        public void ShowPlugInManager(PluginManagerView pluginManagerView)
        {
            // updating the managed plugin data
            if(_pluginData != null)
            {
                // Entries equal to a loaded plug-in are replaced by fresh view models built from
                // Plugins. This keeps the installed list matching what is actually loaded.
                foreach(var installedPlugin in PluginViewModel.CreateFromPlugin(Plugins))
                {
                    var existingPlugin = _pluginData.ManagedPlugIns.FirstOrDefault(p => p.Equals(installedPlugin));
                    if(existingPlugin != null)
                        _pluginData.ManagedPlugIns.Remove(existingPlugin);
                    _pluginData.ManagedPlugIns.Add(installedPlugin);
                }
                RaisePropertyChanged(() => InstalledPlugins);
                RaisePropertyChanged(() => HasInstalledPlugIns);
            }

            PluginManagerView = pluginManagerView;
            // Selection changes drive the CanExecute state of the commands from here on, through
            // one handler however often the window is shown.
            SelectedPlugins.CollectionChanged -= SelectedPlugins_CollectionChanged;
            SelectedPlugins.CollectionChanged += SelectedPlugins_CollectionChanged;
            UpdateCommandsExecution();
        }

        /// <summary>
        /// Shows the Restart Message box, if it is neccessary to restart.
        /// </summary>
        private static void ShowRestartMessageBox()
        {
            // DefaultDesktopOnly shows the box without an owner window. The caller,
            // PostUpdateAction, runs on the download task.
            MessageBox.Show("To load the new version of the plugIn, the editor must be restarted. ", "Restart required",
                MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
        }

        /// <summary>
        /// Uninstalls PlugIns that are marked as to be deletet
        /// </summary>
        /// <param name="deletedPlugIns">List of all deleted PlugIns</param>
        [SuppressMessage("ReSharper", "SimplifyLinqExpression")]
        private static void UninstallPlugIns(IEnumerable<PluginViewModel> deletedPlugIns)
        {
            // The argument is a lazy query over ManagedPlugIns. It is materialised before the loop
            // removes entries, because enumerating it while the list changes would throw.
            var pluginViewModels = deletedPlugIns.ToList();
            if (!pluginViewModels.Any())
                return;

            var directory = new DirectoryInfo(PlugInFolder);
            // pluginViewModels is already a separate list, so removing entries from ManagedPlugIns
            // inside the loop does not disturb this enumeration.
            foreach (var plugin in pluginViewModels)
            {
                if (!string.IsNullOrEmpty(plugin.DirPath))
                {
                    var uninstalledDir = new DirectoryInfo(plugin.DirPath);

                    if (uninstalledDir.Exists)
                        uninstalledDir.Delete(true);
                }
                // existing before update
                else if (!string.IsNullOrEmpty(plugin.FilePath) && File.Exists(plugin.FilePath))
                {
                    foreach (var subDirectory in directory.GetDirectories())
                    {
                        // An entry without DirPath loses the first subfolder of PlugInFolder whose
                        // full path starts the plug-in's file path. The whole subfolder is
                        // removed, not just the file.
                        if (!Path.GetFullPath(plugin.FilePath).StartsWith(subDirectory.FullName)) continue;
                        subDirectory.Delete(true);
                        break;
                    }
                }

                // if there is an update, this must uninstall
                // mark it to update and install the update
                if (plugin.NewVersion != null && plugin.NewVersion.MarkedToUpdate)
                {
                   
                    // The pending new version is kept only if its folder exists on disk.
                    // NewVersion is cleared either way so the removed entry no longer references
                    // it.
                    if (Directory.Exists(plugin.NewVersion.DirPath))
                    {
                        _pluginData.ManagedPlugIns.Add(plugin.NewVersion);
                    }
                    plugin.NewVersion = null;

                }
                _pluginData.ManagedPlugIns.Remove(plugin);
            }
        }

        /// <summary>
        /// Updates marked to update PlugIns
        /// </summary>
        /// <param name="updatedPlugIns">PlugIns marked to update</param>
        private static void UpdatePlugIns(IEnumerable<PluginViewModel> updatedPlugIns)
        {
            var plugins = updatedPlugIns.ToList();
            if (!plugins.Any())
                return;

            foreach (var plugin in plugins)
            {
                // updating register
                _pluginData.DownloadFromFileSystem(plugin.Source, plugin, PlugInFolder); // plugin knows it's new dir
                plugin.MarkedToUpdate = false;
            }

            // cleanup the PlugIn Cache
            var directory = new DirectoryInfo(PlugInCache);
            foreach (var file in directory.GetFiles())
                file.Delete();
            foreach (var subDirectory in directory.GetDirectories())
                subDirectory.Delete(true);
        }

        /// <summary>
        /// Downloads a PlugIn
        /// </summary>
        /// <param name="source">The Source of the PlugIn</param>
        /// <param name="plugin">The Plugin itself</param>
        /// <param name="folder">Folder to download to</param>
        /// <param name="postBuildAction">Action to do after build</param>
        private void DownloadPlugIn(PluginSourceViewModel source, PluginViewModel plugin, string folder, Action<PluginViewModel> postBuildAction)
        {
            // Doing nothing if we are already searching
            if ((PluginsSearching != null) && (PluginsSearching.IsNotCompleted || PluginsSearching.IsRunning))
                return;

            // Making the Source View responsive
            lock (sourceaccess)
            {
                PluginsSearching = null;
                // The task spins until PluginsSearching holds the wrapper that is assigned after
                // StartNew. That wrapper is needed for Refresh. Clearing PluginsSearching just
                // before StartNew is what makes the wait block.
                var task = Task.Factory.StartNew(() =>
                {
                    while (PluginsSearching == null)
                    {
                        // wait a tick until the NotifyTaskCompletion is initialized
                    }
                    PluginsSearching?.Refresh();
                    if (_pluginData.DownloadFromSource(source, plugin, folder))
                    {
                        // postBuildAction and the file write run on the background task and only
                        // on success. A failure is reported by message box, and the task still
                        // returns true.
                        postBuildAction(plugin);
                        XmlReaderWriter.WriteObject(PluginManagerFile, _pluginData);
                    }
                    else
                    {
                        // This runs on the background task; no owner window is passed.
                        MessageBox.Show("Installation of " + plugin.Name + " not successful", "PlugInManager", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    RaisePropertyChanged(() => HasAvailablePlugIns);
                    RaisePropertyChanged(() => AvailablePlugIns);
                    RaisePropertyChanged(() => HasUpdatedPlugIns);
                    RaisePropertyChanged(() => UpdatedPlugIns);
                    RaisePropertyChanged(() => HasInstalledPlugIns);
                    RaisePropertyChanged(() => InstalledPlugins);
                    return true;
                });

                // Create the task
                PluginsSearching = new NotifyTaskCompletion<bool>(task)
                {
                    Info = "Loading an AutomationML Editor PlugIn"
                };
                PluginsSearching.WatchTask();
            }
        }

        /// <summary>
        /// Determines if the EditSourceListCommand can be executed
        /// </summary>
        /// <returns>True, if we not looking for PlugIns at the moment</returns>
        private bool EditSourceListCommandCanExecute()
        {
            return (PluginsSearching == null) || !PluginsSearching.IsRunning;
        }

        /// <summary>
        /// Executes the EditSourceListCommand
        /// </summary>
        private void EditSourceListCommandExecute()
        {
            // building the view
            _pluginSourceEditModel = new PluginSourceEditViewModel(_pluginData.PlugInSources.Skip(1));
            // The first entry of PlugInSources is never handed to the dialog. Because the removal
            // loop below also skips it, the dialog can never remove it.
            var dialog = new EditPluginSource(_pluginSourceEditModel) { Owner = PluginManagerView };

            // adding the notifier
            foreach (var source in _pluginSourceEditModel.PluginSources)
                source.UpdateSource += UpdatePluginsFromSource;
            // While the dialog is open, sources added in it are hooked to UpdatePluginsFromSource.
            // These handlers are detached after it closes.
            _pluginSourceEditModel.PluginSources.CollectionChanged += PluginSourceCollectionChanged;

            // showing the dialog
            dialog.ShowDialog();

            // removing the notifier
            _pluginSourceEditModel.PluginSources.CollectionChanged -= PluginSourceCollectionChanged;
            foreach (var source in _pluginSourceEditModel.PluginSources)
                source.UpdateSource -= UpdatePluginsFromSource;

            // save changes
            if (_pluginSourceEditModel.Result == System.Windows.Forms.DialogResult.OK)
            {
                // Changes are committed only on OK. New sources are added, and sources dropped in
                // the dialog are removed, except the first.
                foreach (var source in _pluginSourceEditModel.PluginSources.ToList().Where(source => !_pluginData.PlugInSources.Contains(source)))
                    _pluginData.PlugInSources.Add(source);
                foreach (var source in _pluginData.PlugInSources.ToList().Skip(1).Where(source => !_pluginSourceEditModel.PluginSources.Contains(source)))
                    _pluginData.PlugInSources.Remove(source);

                _pluginData.UpdateSource();

                XmlReaderWriter.WriteObject(PluginManagerFile, _pluginData);
                RaisePropertyChanged(() => AvailablePlugIns);
                RaisePropertyChanged(() => UpdatedPlugIns);
            }
            _pluginSourceEditModel = null;
        }

        /// <summary>
        /// reading the PlugIns available at the Online-Sources
        /// </summary>
        private void GetAvailablePlugIns(PluginSourceViewModel updatedSource = null)
        {
            // Doing nothing if we are searching
            if ((PluginsSearching != null) && (PluginsSearching.IsNotCompleted || PluginsSearching.IsRunning))
                return;

            // Making the sources responsive
            lock (sourceaccess)
            {
                PluginsSearching = null;
                // This uses the same hand-off as DownloadPlugIn. PluginsSearching is cleared
                // first, so the task waits for the wrapper assigned below before it calls Refresh.
                var task = Task.Factory.StartNew(() =>
                {
                    while (PluginsSearching == null)
                    {
                        // wait a tick until the NotifyTaskCompletion is initialized
                    }
                    PluginsSearching?.Refresh();
                    // Any exception from reading the sources ends the search quietly. The
                    // notifications below still run.
                    try
                    {
                        var availablePlugIns = new List<PluginViewModel>(_pluginData.ReadAvailablePlugIns(updatedSource));
                        // An empty result returns before the property notifications below.
                        if (availablePlugIns.Count == 0)
                            return true;

                        // Only the highest Version per Name is kept. For example, entries A 1.0
                        // and A 1.2 from two sources reduce to A 1.2.
                        availablePlugIns = availablePlugIns.GroupBy(p => p.Name)
                            .Select(g => g.OrderByDescending(v => v.Version).First()).ToList();
                        foreach (var plugin in availablePlugIns)
                        {
                            var managedPlugIn =
                                _pluginData.ManagedPlugIns.FirstOrDefault(p => p.Equals(plugin));
                            if (managedPlugIn != null)
                            {
                                // A known plug-in with a newer version gets it as NewVersion
                                // instead of a second entry. This feeds UpdatedPlugIns.
                                if (managedPlugIn.IsNewVersionAvailable(plugin))
                                {
                                    managedPlugIn.NewVersion = plugin;
                                    RaisePropertyChanged(() => HasUpdatedPlugIns);

                                }
                                managedPlugIn.IsAvailable = true;

                                // An existing source is kept; only a missing one is filled from
                                // the search result.
                                if (managedPlugIn.Source == null)
                                    managedPlugIn.Source = plugin.Source;
                            }
                            else
                            {
                                _pluginData.ManagedPlugIns.Add(plugin);
                            }
                        }
                    }
                    catch(Exception)
                    {
                        // Backend returned an unexpected exception
                    }
                    // check for available plugIns
                    RaisePropertyChanged(() => HasAvailablePlugIns);
                    RaisePropertyChanged(() => AvailablePlugIns);
                    RaisePropertyChanged(() => HasUpdatedPlugIns);
                    RaisePropertyChanged(() => UpdatedPlugIns);
                    return true;
                });

                // Create the Task
                PluginsSearching = new NotifyTaskCompletion<bool>(task)
                {
                    Info = "Search for AutomationML Editor PlugIns"
                };
                PluginsSearching.WatchTask();
            }
        }

        /// <summary>
        /// Initialising the PlugIns
        /// </summary>
        private void InitPlugins()
        {
            Plugins = new ObservableCollection<(IAMLEditorPlugin plugin, IAMLEditorPluginMetadata metadata)>();
            // LoadedPlugins is derived from Plugins and has to be re-raised on every change.
            Plugins.CollectionChanged += Plugins_CollectionChanged;

            // The reset plug-in is always present and has no metadata.
            DefaultPlugins = new ObservableCollection<(IAMLEditorPlugin plugin, IAMLEditorPluginMetadata metadata)>
            {
                 (new AmlEditorResetPlugin(),null)
            };
        }

        /// <summary>
        /// Determines whether the InstallCommand can be executed
        /// </summary>
        /// <returns>True, if a not already installed plugIn was selected</returns>
        private bool InstallCanExecute()
        {
            // This is also true when nothing is selected. InstallExecute then returns without
            // action.
            return !IsInstalledSelected;
        }

        /// <summary>
        /// The Install Command: Installing a selected plugin from an available plugin online
        /// </summary>
        private void InstallExecute()
        {
            var plugin = SelectedPlugins.FirstOrDefault();
            if (plugin == null || plugin.IsInstalled)
                return;
            // Removal only takes effect at the next start. A plug-in marked for deletion whose
            // instance is still loaded is reinstated without downloading.
            if (plugin.MarkedToDelete && plugin.Plugin.plugin != null)
            {
                plugin.MarkedToDelete = false;
                plugin.IsInstalled = true;
                Plugins.Add(plugin.Plugin);

                XmlReaderWriter.WriteObject(PluginManagerFile, _pluginData);
                RaisePropertyChanged(() => InstalledPlugins);
                RaisePropertyChanged(() => HasInstalledPlugIns);
            }
            else if (plugin.Source != null)
            {
                DownloadPlugIn(plugin.Source, plugin, PlugInFolder, PostInstallAction);
            }
        }

        /// <summary>
        /// Notifier if the Plugins-List changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Plugins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => LoadedPlugins);
        }

        /// <summary>
        /// Handler when the Plugguns-Source-List changes. Will add a handler for update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PluginSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (PluginSourceViewModel plugInSource in e.NewItems)
                    {
                        plugInSource.UpdateSource +=
                            UpdatePluginsFromSource;
                    }
                    return;

                case NotifyCollectionChangedAction.Remove:
                    foreach (PluginSourceViewModel plugInSource in e.OldItems)
                    {
                        plugInSource.UpdateSource -= UpdatePluginsFromSource;
                    }
                    return;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    return;

                default:
                    // Every defined action is handled above, so only an undefined enum value
                    // reaches this.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Notifier for change in search-Task-Status / show the status in the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PluginsSearchingStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            // Loading state is only forwarded while the source dialog is open.
            var task = sender as NotifyTaskCompletion<bool>;
            if (task != null && _pluginSourceEditModel != null)
            {
                if (task.IsRunning && (e.PropertyName == "IsRunning"))
                {
                    _pluginSourceEditModel.IsLoading = true;
                }
                else if (task.IsCompleted && (e.PropertyName == "IsCompleted"))
                {
                    _pluginSourceEditModel.IsLoading = false;
                }
            }
            UpdateCommandsExecution();
        }

        /// <summary>
        /// Marks the PlugIn as install and loads it
        /// </summary>
        /// <param name="plugin"></param>
        private void PostInstallAction(PluginViewModel plugin)
        {
            plugin.IsInstalled = true;
            // DirPath is what UninstallPlugIns deletes recursively. Here it is the folder the
            // plug-in was just downloaded to.
            plugin.DirPath = plugin.DownloadFolder;

            PluginLoader.Instance.Reload(plugin.DownloadFolder);
        }

        /// <summary>
        /// The processing after downloading for a PlugIn
        /// </summary>
        /// <param name="plugin">The PlugIn</param>
        private void PostUpdateAction(PluginViewModel plugin)
        {
            // Deleting the old version
            var oldVersion = plugin.OldVersion;
            if (oldVersion != null)
            {
                // The old entry is flagged for deletion so UninstallPlugIns removes its files at
                // the next start. It also matches the update filter, which is why removals run
                // first there.
                oldVersion.MarkedToUpdate = true;
                oldVersion.MarkedToDelete = true;
            }

            // Installing the new version; UninstallPlugIns keeps it only if this folder exists.
            plugin.DirPath = plugin.DownloadFolder;
            plugin.Source = new PluginSourceViewModel {SourceLocation = PlugInCache, Name = "Cache"};
            // Together with the cache source above, this makes UpdatePlugIns at the next start
            // copy this version from PlugInCache into PlugInFolder.
            plugin.MarkedToUpdate = true;
            ShowRestartMessageBox();
        }

        /// <summary>
        /// Determines whether the RemoveCommand can be executed
        /// </summary>
        /// <returns>True, if a already installed plugIn was selected</returns>
        private bool RemoveCanExecute()
        {
            return IsInstalledSelected;
        }

        /// <summary>
        /// The Remove Command: Uninstalling a selected plugin from the available plugin locally
        /// </summary>
        private void RemoveExecute()
        {
            var selectedPlugin = SelectedPlugins?.FirstOrDefault();
            if (selectedPlugin == null || !selectedPlugin.IsInstalled)
                return;
            // notify plugin was deleted
            PluginDeletedEvent?.Invoke(this, selectedPlugin.Plugin.plugin);

            // Only the marker is set here. The files are deleted by UninstallPlugIns at the next
            // start, using the state saved below.
            selectedPlugin.MarkedToDelete = true;
            selectedPlugin.IsInstalled = false;
            // Deleting the entry from the Plugin-List. So the content of the Plugin will be integrated
            var plugin = Plugins.FirstOrDefault(p =>
                p.plugin == selectedPlugin.Plugin.plugin && p.metadata == selectedPlugin.Plugin.metadata);
            // FirstOrDefault on a value tuple yields (null, null) when nothing matches, so that
            // case is excluded before Remove.
            if (!plugin.Equals(default((IAMLEditorPlugin, IAMLEditorPluginMetadata))))
                Plugins.Remove(plugin);

            // Persisting here is what lets the static constructor apply the removal at the next
            // start.
            XmlReaderWriter.WriteObject(PluginManagerFile, _pluginData);
            RaisePropertyChanged(() => InstalledPlugins);
        }

        /// <summary>
        /// Notifier if the SelectedPlugin-Collection was changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedPlugins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Selection is mirrored into each entry's IsSelected. The Is*Selected properties read
            // that flag, so this must precede the raises below.
            _pluginData.ManagedPlugIns.ForEach(p => p.IsSelected = SelectedPlugins.Contains(p));
            RaisePropertyChanged(() => IsInstalledSelected);
            RaisePropertyChanged(() => IsUpdatedSelected);
            RaisePropertyChanged(() => IsAvailableSelected);
            UpdateCommandsExecution();
        }

        /// <summary>
        /// Is showing the Plugin-Dialog.
        /// </summary>
        private void StartPluginManagerDialogExecute()
        {
            var window = new PluginManagerView {Owner = Application.Current.MainWindow};
            window.Show();
        }

        /// <summary>
        /// Determines whether the UpdateCommand can be executed
        /// </summary>
        /// <returns>True, if a already installed plugIn was selected</returns>
        private bool UpdateCanExecute()
        {
            return IsUpdatedSelected;
        }

        /// <summary>
        /// Updates the Raise off the Commands
        /// </summary>
        private void UpdateCommandsExecution()
        {
            _removeCommand?.RaiseCanExecuteChanged();
            _updateCommand?.RaiseCanExecuteChanged();
            _editSourceListCommand?.RaiseCanExecuteChanged();
            _installCommand?.RaiseCanExecuteChanged();
            _startPluginManagerDialogCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The Update command: Updating a selected plugin
        /// </summary>
        private void UpdateExecute()
        {
            var plugin = SelectedPlugins.FirstOrDefault();
            var toBeUpdated = plugin?.NewVersion;
            if (toBeUpdated == null)
                return;
            // This back-link lets PostUpdateAction find and flag the version being replaced.
            toBeUpdated.OldVersion = plugin;
            // The new version is downloaded into PlugInCache, not PlugInFolder. It is moved into
            // place only at the next start, hence the restart message.
            DownloadPlugIn(toBeUpdated.Source, toBeUpdated, PlugInCache, PostUpdateAction);
        }

        /// <summary>
        /// Notifier for updating the Plugins from Source
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdatePluginsFromSource(object sender, EventArgs e)
        {
            var source = sender as PluginSourceViewModel;
            if (source != null)
                GetAvailablePlugIns(source);
        }
    }
}
