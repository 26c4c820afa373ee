// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
namespace Caliburn.Micro;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

/// <summary>
/// Starts the program: Initialize points IoC at the overridable GetInstance/GetAllInstances,
/// hands the UI dispatcher to Execute and joins the application's Startup, Exit and unhandled
/// exception events to the OnStartup, OnExit and OnUnhandledException hooks.
/// </summary>
public class BootstrapperBase
{
    private readonly bool _useApplication;
    private bool _isInitialized;

    protected BootstrapperBase(bool useApplication = true)
    {
        _useApplication = useApplication;
    }

    public void Initialize()
    {
        if (_isInitialized) return;
        _isInitialized = true;

        IoC.GetInstance = GetInstance;
        IoC.GetAllInstances = GetAllInstances;

        if (_useApplication)
        {
            var application = Application.Current
                              ?? throw new InvalidOperationException("The bootstrapper needs a running Application.");
            Execute.InitializeWithDispatcher(application.Dispatcher);
            application.Startup += OnStartup;
            application.Exit += OnExit;
            application.DispatcherUnhandledException += OnUnhandledException;
        }
        else
        {
            Execute.InitializeWithDispatcher(Dispatcher.CurrentDispatcher);
        }
    }

    protected virtual void OnStartup(object sender, StartupEventArgs e)
    {
    }

    protected virtual void OnExit(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Leaves the exception unhandled unless an override marks it handled.
    /// </summary>
    protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
    }

    protected virtual object GetInstance(Type service, string key)
    {
        return Activator.CreateInstance(service);
    }

    protected virtual IEnumerable<object> GetAllInstances(Type service)
    {
        return new[] { GetInstance(service, null) };
    }

    /// <summary>
    /// Resolves the view model and shows it as the main window.
    /// </summary>
    protected void DisplayRootViewFor<TViewModel>(IDictionary<string, object> settings = null)
    {
        IoC.Get<IWindowManager>().ShowWindow(IoC.GetInstance(typeof(TViewModel), null), null, settings);
    }
}
