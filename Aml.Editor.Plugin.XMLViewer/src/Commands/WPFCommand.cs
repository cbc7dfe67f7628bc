/*
 * Turns a typed execute delegate and can-execute predicate into an ICommand. CanExecuteChanged
 * forwards to CommandManager.RequerySuggested, so WPF asks again whenever its command manager
 * requeries, and Execute runs the delegate only after CanExecute agrees.
 */
using System;
using System.Windows.Input;

namespace Aml.Editor.Plugin.XMLViewer.Commands
{
    /// <summary>
    /// A command that runs its execute delegate when its can-execute delegate allows it.
    /// </summary>
    public class WPFCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public WPFCommand(Action<T> execute, Predicate<T> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public int Identifier { get; set; }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// A null predicate means the command can always run; the parameter is cast to T, so a
        /// parameter of another type throws here.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter)) _execute((T)parameter);
        }
    }
}
