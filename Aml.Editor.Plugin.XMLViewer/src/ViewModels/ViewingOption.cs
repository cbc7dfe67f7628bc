/*
 * A named on/off switch for a view. Only IsActive raises a change notice, and only when its value
 * actually changes.
 */
using GalaSoft.MvvmLight;

namespace Aml.Editor.Plugin.XMLViewer.ViewModels
{
    public class ViewingOption : ViewModelBase
    {
        private bool isActive;
        public bool IsActive
        {
            get => isActive;
            set
            {
                if (isActive == value) return;
                isActive = value;
                RaisePropertyChanged(nameof(IsActive));
            }
        }

        public bool IsEnabled { get; set; }

        public string OptionName { get; set; }
    }
}
