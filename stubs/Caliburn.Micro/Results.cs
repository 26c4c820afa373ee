// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
namespace Caliburn.Micro;

using System;
using System.Windows;

/// <summary>
/// A unit of work that reports its end through Completed (IActionFilter and ExecuteActionResult
/// build on it).
/// </summary>
public interface IResult
{
    void Execute(CoroutineExecutionContext context);

    event EventHandler<ResultCompletionEventArgs> Completed;
}

/// <summary>
/// Where a result runs: the element that raised the action, its view and the target object.
/// </summary>
public class CoroutineExecutionContext
{
    public DependencyObject Source { get; set; }

    public object View { get; set; }

    public object Target { get; set; }
}

public class ResultCompletionEventArgs : EventArgs
{
    /// <summary>
    /// The exception the result ended with, or null when it succeeded.
    /// </summary>
    public Exception Error { get; set; }
}
