// Stand-in for Prism.Commands from Prism.Core, which is not served here: commands that run their
// action and ask their predicate, written from the add-in's calls.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> executeIn, Func<T, bool> canExecuteIn = null)
        {
            execute = executeIn;
            canExecute = canExecuteIn;
        }

        /// <summary>
        /// This stub never raises CanExecuteChanged, unlike Prism, whose RaiseCanExecuteChanged
        /// raises it so that bound controls ask CanExecute again.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(T parameter)
        {
            execute(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter == null ? default(T) : (T)parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter == null ? default(T) : (T)parameter);
        }
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action execute, Func<bool> canExecute = null)
            : base(parameter => execute(), canExecute == null ? null : parameter => canExecute())
        {
        }
    }
}
