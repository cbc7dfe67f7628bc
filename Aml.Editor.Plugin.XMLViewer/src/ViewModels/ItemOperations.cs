using System.Collections.ObjectModel;

namespace Aml.Editor.Plugin.XMLViewer.ViewModels
{
    /// <summary>
    /// The toolbar entries of a view, in order.
    /// </summary>
    public class ItemOperations : ObservableCollection<ItemOperationViewModel>
    {
        /// <summary>
        /// Adds an entry that only shows, such as a separator.
        /// </summary>
        public void AddPassiveOperation(ItemOperationViewModel operation)
        {
            Add(operation);
        }
    }
}
