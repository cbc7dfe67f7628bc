/*
 * Code-behind for the sources dialog that edits the PluginSources of the model it is given.
 * Closing the dialog writes OK or Cancel into the model's Result for whoever holds the model.
 */
using System.Windows;
using Aml.Editor.PlugInManager.ViewModels;

namespace Aml.Editor.PlugInManager.Views
{
    /// <summary>
    /// The sources dialog: add, remove and edit sources, search one, and keep the changes with OK.
    /// </summary>
    public partial class EditPluginSource
    {
        private readonly PluginSourceEditViewModel _model;

        public EditPluginSource(PluginSourceEditViewModel model)
        {
            // The model is kept before the view is built, and DataContext is set afterwards so the
            // bindings resolve against it.
            this._model = model;
            this.InitializeComponent();
            this.DataContext = model;
        }

        /// <summary>
        /// Null when nothing is selected or the selected item is not a source.
        /// </summary>
        private PluginSourceViewModel SelectedSource => this.Sources.SelectedItem as PluginSourceViewModel;

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // A new source starts active with an empty location.
            this._model.PluginSources.Add(new PluginSourceViewModel { Name = "New source", SourceLocation = "", IsActive = true });
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedSource != null)
                this._model.PluginSources.Remove(this.SelectedSource);
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // Searching only raises the source's UpdateSource event; whatever subscribed to it
            // does the search.
            this.SelectedSource?.RaiseUpdateSource();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Add and Remove have already changed the model's list, so OK and Cancel differ only
            // in the Result they leave.
            this._model.Result = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this._model.Result = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }
    }
}
