// Small working replacement for Prism's DelegateCommand, which no registry serves here.
using System;
using System.Windows.Input;

namespace Prism.Commands {
    public class DelegateCommand : ICommand {
        private readonly Action _executeMethod;

        public DelegateCommand(Action executeMethod) {
            _executeMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) {
            return true;
        }

        public void Execute() {
            _executeMethod();
        }

        void ICommand.Execute(object parameter) {
            Execute();
        }
    }
}
