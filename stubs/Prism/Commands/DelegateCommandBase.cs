// Stand-in for Prism 5 (Microsoft.Practices.Prism.Commands.DelegateCommandBase): written from this project's callers.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// An ICommand that calls delegates; <see cref="RaiseCanExecuteChanged"/> tells bound
    /// controls to ask CanExecute again.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly Action<object> _executeMethod;
        private readonly Func<object, bool> _canExecuteMethod;

        /// <summary>
        /// This stub accepts null delegates and fails only at CanExecute or Execute, unlike Prism,
        /// whose constructor throws ArgumentNullException.
        /// </summary>
        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return _canExecuteMethod(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            _executeMethod(parameter);
        }
    }
}
