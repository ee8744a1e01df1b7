// Stand-in for the Microsoft.Toolkit.Mvvm package, which the registry does not serve: the command
// types the Hub parts use, each handing on to its CommunityToolkit.Mvvm counterpart (sealed there).
using System;
using System.Threading.Tasks;
using CT = CommunityToolkit.Mvvm.Input;

namespace Microsoft.Toolkit.Mvvm.Input
{
    public interface IRelayCommand : CT.IRelayCommand
    {
    }

    public sealed class RelayCommand : IRelayCommand
    {
        private readonly CT.RelayCommand command;

        public RelayCommand(Action execute)
        {
            command = new CT.RelayCommand(execute);
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            command = new CT.RelayCommand(execute, canExecute);
        }

        public event EventHandler CanExecuteChanged
        {
            add => command.CanExecuteChanged += value;
            remove => command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => command.CanExecute(parameter);

        public void Execute(object parameter) => command.Execute(parameter);

        public void NotifyCanExecuteChanged() => command.NotifyCanExecuteChanged();
    }

    public sealed class RelayCommand<T> : IRelayCommand
    {
        private readonly CT.RelayCommand<T> command;

        public RelayCommand(Action<T> execute)
        {
            command = new CT.RelayCommand<T>(execute);
        }

        public event EventHandler CanExecuteChanged
        {
            add => command.CanExecuteChanged += value;
            remove => command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => command.CanExecute(parameter);

        public void Execute(object parameter) => command.Execute(parameter);

        public void NotifyCanExecuteChanged() => command.NotifyCanExecuteChanged();
    }

    public sealed class AsyncRelayCommand : IRelayCommand
    {
        private readonly CT.AsyncRelayCommand command;

        public AsyncRelayCommand(Func<Task> execute)
        {
            command = new CT.AsyncRelayCommand(execute);
        }

        public AsyncRelayCommand(Func<Task> execute, Func<bool> canExecute)
        {
            command = new CT.AsyncRelayCommand(execute, canExecute);
        }

        public event EventHandler CanExecuteChanged
        {
            add => command.CanExecuteChanged += value;
            remove => command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => command.CanExecute(parameter);

        public void Execute(object parameter) => command.Execute(parameter);

        public void NotifyCanExecuteChanged() => command.NotifyCanExecuteChanged();
    }

    public sealed class AsyncRelayCommand<T> : IRelayCommand
    {
        private readonly CT.AsyncRelayCommand<T> command;

        public AsyncRelayCommand(Func<T, Task> execute)
        {
            command = new CT.AsyncRelayCommand<T>(execute);
        }

        public event EventHandler CanExecuteChanged
        {
            add => command.CanExecuteChanged += value;
            remove => command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => command.CanExecute(parameter);

        public void Execute(object parameter) => command.Execute(parameter);

        public void NotifyCanExecuteChanged() => command.NotifyCanExecuteChanged();
    }
}
