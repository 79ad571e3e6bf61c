using System;
using System.Windows.Input;

namespace ElraBex.Helper;

/// <summary>
/// A simple command that calls an action without using parameters.
/// </summary>
public class SimpleCommand :
    ICommand
{
    private readonly Action _action;

    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleCommand"/> class.
    /// </summary>
    /// <param name="action">The action to execute on the command.</param>
    public SimpleCommand(Action action)
    {
        _action = action;
    }

    /// <summary>
    /// Event that is raised when the ability of the command to execute changes.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        // CanExecute is always true, so the event is never raised and subscribing does nothing.
        add { }
        remove { }
    }

    /// <summary>
    /// Call the action
    /// </summary>
    /// <param name="parameter">This will not be used.</param>
    public void Execute(object parameter)
    {
        // The parameter is ignored.
        _action();
    }

    /// <summary>
    /// Checks if the action can be executed. Will always return true.
    /// </summary>
    /// <param name="parameter">This will not be tested.</param>
    /// <returns>True, always.</returns>
    public bool CanExecute(object parameter)
    {
        return true;
    }
}
