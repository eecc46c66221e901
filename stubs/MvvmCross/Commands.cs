// Stand-in for MvvmCross' commands (package MvvmCross, which NuGet does not serve here).
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void Execute();
        bool CanExecute();
    }

    public interface IMvxCommand<T> : IMvxCommand
    {
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<T> : IMvxAsyncCommand, IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute() => _canExecute?.Invoke() ?? true;
        public bool CanExecute(object parameter) => CanExecute();
        public void Execute() { if (CanExecute()) _execute(); }
        public void Execute(object parameter) => Execute();
    }

    public class MvxCommand<T> : IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute() => CanExecute(default(T));
        public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;
        public bool CanExecute(object parameter) => CanExecute((T)parameter);
        public void Execute() => Execute(default(T));
        public void Execute(T parameter) { if (CanExecute(parameter)) _execute(parameter); }
        public void Execute(object parameter) => Execute((T)parameter);
    }

    /// <summary>Execute starts the task without waiting for it; ExecuteAsync returns it.</summary>
    public class MvxAsyncCommand : IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;

        public MvxAsyncCommand(Func<Task> execute) => _execute = execute;

        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Always true in this stub, even while a run is under way; the MvvmCross command by
        /// default reports false until its running task ends.
        /// </summary>
        public bool CanExecute() => true;
        public bool CanExecute(object parameter) => true;
        public Task ExecuteAsync(object parameter = null) => _execute();
        public void Execute() => _ = ExecuteAsync();
        public void Execute(object parameter) => Execute();
    }

    public class MvxAsyncCommand<T> : IMvxAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;

        public MvxAsyncCommand(Func<T, Task> execute) => _execute = execute;

        public event EventHandler CanExecuteChanged;
        public bool CanExecute() => true;
        public bool CanExecute(T parameter) => true;
        public bool CanExecute(object parameter) => true;
        public Task ExecuteAsync(T parameter) => _execute(parameter);
        public Task ExecuteAsync(object parameter = null) => _execute((T)parameter);
        public void Execute() => Execute(default(T));
        public void Execute(T parameter) => _ = ExecuteAsync(parameter);
        public void Execute(object parameter) => Execute((T)parameter);
    }
}
