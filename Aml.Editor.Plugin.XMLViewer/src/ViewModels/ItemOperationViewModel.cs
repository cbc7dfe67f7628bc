/*
 * Holds the display data and command for one entry in a set of item operations. Its bindable
 * properties go through Set, which raises PropertyChanged only when the value actually changes.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Aml.Editor.Plugin.XMLViewer.ViewModels
{
    public class ItemOperationViewModel : ViewModelBase
    {
        private ICommand _command;
        #region ViewModel Properties

        private object _commandParameter;
        private Geometry _iconData;
        private bool _isEnabled;

        private string _name;
        private string _toolTip;

        public ICommand Command
        {
            get => _command;
            set => Set(ref _command, value);
        }

        public object CommandParameter
        {
            get => _commandParameter;
            set => Set(ref _commandParameter, value);
        }

        public Geometry IconData
        {
            get => _iconData;
            set => Set(ref _iconData, value);
        }

        /// <summary>
        /// Identifier and ItemTemplate are plain properties and raise no change notice, so they
        /// should be set before binding. SeparatorItem uses Identifier to mark a separator entry.
        /// </summary>
        public int Identifier { get; set; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => Set(ref _isEnabled, value);
        }

        public DataTemplate ItemTemplate { get; set; }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string ToolTip
        {
            get => _toolTip;
            set => Set(ref _toolTip, value);
        }

        #endregion
    }
}
