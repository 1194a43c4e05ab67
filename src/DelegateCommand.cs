/*
 * ICommand that runs a given delegate with the command parameter and always reports that it can
 * execute.
 */
using System;
using System.Windows.Input;

namespace GUI {
    class DelegateCommand : ICommand {
        private Action<object> _executeDelegate;

        /// <summary>
        /// executeDelegate must be non-null, since Execute invokes it directly.
        /// </summary>
        public DelegateCommand(Action<object> executeDelegate) {
            _executeDelegate = executeDelegate;
        }

        public void Execute(object parameter) {
            _executeDelegate(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) {
            return true;
        }
    }
}
