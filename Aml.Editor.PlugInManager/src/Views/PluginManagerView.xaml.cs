using System.Windows.Controls;
using Aml.Editor.PlugInManager.ViewModels;

namespace Aml.Editor.PlugInManager.Views
{
    /// <summary>
    /// The plug-in manager's window: the installed, available and updated plug-ins and the
    /// commands on the selected ones.
    /// </summary>
    public partial class PluginManagerView
    {
        public PluginManagerView()
        {
            this.InitializeComponent();
            this.DataContext = PluginManagerViewModel.Instance;
            PluginManagerViewModel.Instance.ShowPlugInManager(this);
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = PluginManagerViewModel.Instance.SelectedPlugins;
            foreach (PluginViewModel plugin in e.RemovedItems)
                selected.Remove(plugin);
            foreach (PluginViewModel plugin in e.AddedItems)
                selected.Add(plugin);
        }
    }
}
