/*
 * Holds the sources for the sources dialog, which offers both OK and Cancel, plus a loading flag
 * that notifies bindings when it changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Aml.Editor.PlugInManager.ViewModels
{
    /// <summary>
    /// The sources shown in the sources dialog, and whether a search is running.
    /// </summary>
    public class PluginSourceEditViewModel : DialogViewModel
    {
        private bool _isLoading;

        public PluginSourceEditViewModel(IEnumerable<PluginSourceViewModel> sources)
        {
            // The sources are copied into a new collection, so adding or removing here leaves the
            // caller's sequence unchanged, while the source objects stay shared.
            this.PluginSources = new ObservableCollection<PluginSourceViewModel>(sources);
            this.HasOkButton = true;
            this.HasCancelButton = true;
        }

        public ObservableCollection<PluginSourceViewModel> PluginSources { get; }

        public bool IsLoading
        {
            get { return this._isLoading; }
            // MvvmLight's Set raises PropertyChanged only when the value actually changes.
            set { this.Set(ref this._isLoading, value); }
        }
    }
}
