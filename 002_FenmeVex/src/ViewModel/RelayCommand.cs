/*
 * Wraps an action and an optional condition as a WPF command. With no condition the command is
 * always enabled. CanExecuteChanged is tied to CommandManager.RequerySuggested, so WPF asks
 * CanExecute again whenever it requeries commands.
 */
using System;
using System.Windows.Input;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// ICommand that runs a parameterless action, enabled while canExecute returns true.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action mExecute;
        private readonly Func<bool> mCanExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            mExecute = execute;
            mCanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // The parameter is ignored here and in Execute.
            return mCanExecute == null || mCanExecute();
        }

        public void Execute(object parameter)
        {
            mExecute();
        }
    }
}
