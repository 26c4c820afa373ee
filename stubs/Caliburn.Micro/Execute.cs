// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
namespace Caliburn.Micro;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Threading;

/// <summary>
/// Runs work on the UI thread. Until the bootstrapper hands over the application's dispatcher
/// (or when no UI exists, as in tests), work runs on the calling thread. The dispatcher calls sit
/// in methods of their own, which run only when a dispatcher is set.
/// </summary>
public static class Execute
{
    private static Dispatcher _dispatcher;

    internal static void InitializeWithDispatcher(Dispatcher dispatcher) => _dispatcher = dispatcher;

    private static bool OnUIThreadNow => _dispatcher == null || _dispatcher.CheckAccess();

    /// <summary>
    /// Runs the action on the UI thread and waits for it; its exception reaches the caller.
    /// </summary>
    public static void OnUIThread(Action action)
    {
        if (OnUIThreadNow) action();
        else InvokeOnDispatcher(action);
    }

    /// <summary>
    /// Queues the action on the UI thread without waiting.
    /// </summary>
    internal static void BeginOnUIThread(Action action)
    {
        if (_dispatcher == null) action();
        else BeginInvokeOnDispatcher(action);
    }

    /// <summary>
    /// Runs the function on the UI thread; the returned task ends when the function's task ends.
    /// </summary>
    internal static Task OnUIThreadAsync(Func<Task> function)
    {
        if (!OnUIThreadNow)
        {
            var completion = new TaskCompletionSource<object>();
            BeginInvokeOnDispatcher(() => Run(function).ContinueWith(t =>
            {
                if (t.IsFaulted) completion.TrySetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled) completion.TrySetCanceled();
                else completion.TrySetResult(null);
            }, TaskContinuationOptions.ExecuteSynchronously));
            return completion.Task;
        }

        return Run(function);
    }

    private static Task Run(Func<Task> function)
    {
        try { return function(); }
        catch (Exception e) { return Task.FromException(e); }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void InvokeOnDispatcher(Action action)
    {
        Exception error = null;
        _dispatcher.Invoke(() =>
        {
            try { action(); }
            catch (Exception e) { error = e; }
        });
        if (error != null)
        {
            ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void BeginInvokeOnDispatcher(Action action) => _dispatcher.BeginInvoke(action);
}
