/*
 * Two minimal ICommand implementations whose enabled state is a settable flag; changing it raises
 * CanExecuteChanged so bound controls query CanExecute again.
 */
using System.Windows.Input;

namespace Client.ViewModels;

internal class Cmd(Action execute, bool enabled) : ICommand
{
    public bool Enabled
    {
        get => enabled;
        set
        {
            enabled = value;
            // Raised on every assignment, even when the value is unchanged.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter)
    {
        return Enabled;
    }

    public void Execute(object? parameter)
    {
        execute();
    }
}

internal class Cmd<T>(Action<T> execute, bool enabled) : ICommand
{
    public bool Enabled
    {
        get => enabled;
        set
        {
            enabled = value;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter)
    {
        return Enabled;
    }

    public void Execute(object? parameter)
    {
        // A null parameter is ignored; a non-null one of the wrong type makes the cast throw
        // InvalidCastException.
        if (parameter == null) return;
        execute((T)parameter);
    }
}
