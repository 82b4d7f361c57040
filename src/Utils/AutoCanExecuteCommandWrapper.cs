using System;
using System.Windows.Input;

namespace Octane.Utils {
    /// <summary>
    /// Wraps a command so that its CanExecute is asked again whenever WPF suggests a requery,
    /// so a bound button follows the wrapped command's condition.
    /// </summary>
    public class AutoCanExecuteCommandWrapper : ICommand {
        private readonly ICommand wrappedCommand;

        public AutoCanExecuteCommandWrapper(ICommand wrappedCommand) {
            this.wrappedCommand = wrappedCommand;
        }

        public event EventHandler CanExecuteChanged {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) {
            return wrappedCommand.CanExecute(parameter);
        }

        public void Execute(object parameter) {
            wrappedCommand.Execute(parameter);
        }
    }
}
