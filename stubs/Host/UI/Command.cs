// Stand-in for the back-office host's view-model commands (Brarovo.UI.Common.Controls.MVVM): a control
// asks its command whether a value may be applied and then applies it.
using System;

namespace Brarovo.UI.Common.Controls.MVVM
{
    public abstract class Command
    {
        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);
    }

    public class Command<T> : Command
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public Command(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => canExecute == null || canExecute((T)parameter);

        public override void Execute(object parameter) => execute((T)parameter);
    }
}
