using System.Windows.Forms;
using GalaSoft.MvvmLight;

namespace Aml.Editor.PlugInManager.ViewModels
{
    /// <summary>
    /// The base of a dialog's view model: which buttons it offers and how it was closed.
    /// </summary>
    public class DialogViewModel : ViewModelBase
    {
        public bool HasOkButton { get; set; }

        public bool HasCancelButton { get; set; }

        public DialogResult Result { get; set; } = DialogResult.None;
    }
}
