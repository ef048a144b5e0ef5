/*
 * Wraps a delegate as a WPF ICommand that always reports it can run and hands the command
 * parameter to the delegate.
 */
using System;
using System.Windows.Input;

namespace LiftingGear_Windows.Classes
{
    public class RelayCommand : ICommand
    {
        private Action<object> _action;

        public RelayCommand(Action<object> action)
        {
            this._action = action;
        }
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // A null parameter is replaced with a fixed string, so the delegate never receives
            // null.
            if (parameter != null)
            {
                _action(parameter);
            }
            else
            {
                _action("Unknown Object");
            }
        }
    }
}
