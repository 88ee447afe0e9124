using System;
using System.Windows.Input;

namespace Evlatia
{
    /// <summary>
    /// A command that hands its parameter to an action, e.g. a button's CommandParameter to a view model's handler.
    /// It can always run.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        public RelayCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// A command whose action takes no parameter.
        /// </summary>
        public RelayCommand(Action execute)
            : this(parameter => execute())
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
