// Stand-in for the Composite Application Library for WPF: only the members that the project
// calls, written for this project. See README.md.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Composite.Presentation.Commands
{
    /// <summary>
    /// A command that calls the given method; it can always execute.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return true;
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter == null ? default(T) : (T)parameter);
        }
    }
}
