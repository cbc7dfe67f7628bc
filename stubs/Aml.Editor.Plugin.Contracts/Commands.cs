// Stand-in for the maker's plug-in contract, which may not be fetched: the commands a plug-in
// offers the editor.
using System;
using System.Windows.Input;

namespace Aml.Editor.Plugin.Contracts
{
    /// <summary>
    /// A command of a plug-in, with the name and tool tip the editor shows.
    /// </summary>
    public class PluginCommand
    {
        public ICommand Command { get; set; }
        public string CommandName { get; set; }
        public string CommandToolTip { get; set; }
    }

    /// <summary>
    /// A command that runs its execute delegate when its can-execute delegate allows it.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        readonly Action<T> _execute;
        readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute((T)parameter);
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
