/*
 * Wraps a delegate as a WPF ICommand that can always run. It passes the command parameter to the
 * delegate, or the string "Unknown Object" when the parameter is null.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace LiftingGear_Windows.Classes
{
    public class RelayCommand : ICommand
    {
        private Action<object> _action;


        public RelayCommand(Action<object> action)
        {
            _action = action;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }



        /// <summary>
        /// Never raised by this class, because CanExecute always returns true.
        /// </summary>
        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter)
        {
            if (parameter != null)
            { _action.Invoke(parameter); }
            else { _action.Invoke("Unknown Object"); }

        }

    }
}
