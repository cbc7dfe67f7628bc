using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using Aml.Editor.Plugin.Contracts;
using Aml.Editor.PlugInManager.ViewModels;

namespace Aml.Editor.PlugInManager.Loader
{
    /// <summary>
    /// Loads the plug-ins of a folder into the manager's Plugins.
    /// </summary>
    public class PluginLoader
    {
        public static PluginLoader Instance { get; } = new PluginLoader();

        /// <summary>
        /// Composes the plug-ins exported in the folder's assemblies, leaving out those of plug-ins
        /// marked to be removed; a plug-in whose type is loaded already is not added again.
        /// </summary>
        public void Reload(string folder)
        {
            if (!Directory.Exists(folder))
                return;
            var container = new CompositionContainer(new SafeDirectoryCatalog(folder, PluginManagerViewModel.IsAssemblyOfUnUsedPlugin, true));
            var plugins = PluginManagerViewModel.Instance.Plugins;
            void Add<T>() where T : IAMLEditorPlugin
            {
                foreach (var export in container.GetExports<T, IAMLEditorPluginMetadata>())
                    if (plugins.All(p => p.plugin.GetType() != export.Value.GetType()))
                        plugins.Add((export.Value, export.Metadata));
            }
            Add<IAMLEditorPlugin>();
            Add<IAMLEditorView>();
            Add<IAMLEditorViewCollection>();
        }
    }
}
