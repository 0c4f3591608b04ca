// RelayCommand: a command that runs an action, when its optional condition allows.
using System;

namespace Gravity.DataBinding
{
    public class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        /// <summary>
        /// Without a condition the command can always run.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute()
        {
            return canExecute == null || canExecute();
        }

        public void Execute()
        {
            if (CanExecute())
            {
                execute();
            }
        }
    }
}
