using System;
using System.Windows.Input;

namespace Octane.Utils {
    /// <summary>
    /// A command that runs an action, enabled while the optional condition holds.
    /// </summary>
    public class DelegateCommand : ICommand {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, null) {}

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod) {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// Never raised here; AutoCanExecuteCommandWrapper re-queries CanExecute instead.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            add {}
            remove {}
        }

        public bool CanExecute(object parameter) {
            return canExecuteMethod == null || canExecuteMethod();
        }

        public void Execute(object parameter) {
            executeMethod();
        }
    }
}
