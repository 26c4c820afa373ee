// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
namespace Caliburn.Micro;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

/// <summary>
/// A view model with a display name and a life cycle (initialize, activate, deactivate, close).
/// </summary>
public interface IScreen : INotifyPropertyChanged
{
    string DisplayName { get; set; }

    void Activate();

    void Deactivate(bool close);

    void TryClose();
}

/// <summary>
/// View model with a life cycle and the views bound to it. The window manager activates it when
/// its window opens and deactivates (closes) it when the window closes; the view binder attaches
/// each view it binds to it.
/// </summary>
public class Screen : PropertyChangedBase, IScreen
{
    private readonly Dictionary<object, object> _views = new Dictionary<object, object>();
    private static readonly object DefaultContext = new object();
    private string _displayName;
    private object _parent;
    private bool _isInitialized;
    private bool _isActive;

    public string DisplayName
    {
        get => _displayName;
        set { _displayName = value; NotifyOfPropertyChange(); }
    }

    /// <summary>
    /// The object that owns this screen (set by the caller).
    /// </summary>
    public object Parent
    {
        get => _parent;
        set { _parent = value; NotifyOfPropertyChange(); }
    }

    /// <summary>
    /// Initializes on the first activation, then activates; does nothing when already active.
    /// </summary>
    public void Activate()
    {
        if (_isActive) return;
        if (!_isInitialized)
        {
            _isInitialized = true;
            OnInitialize();
        }

        _isActive = true;
        OnActivate();
    }

    /// <summary>
    /// Deactivates an active screen; closing also forgets its views, so the next show builds new
    /// ones.
    /// </summary>
    public void Deactivate(bool close)
    {
        if (_isActive || (_isInitialized && close))
        {
            _isActive = false;
            OnDeactivate(close);
        }

        if (close) _views.Clear();
    }

    /// <summary>
    /// Closes the window that shows this screen's view; the window's closing deactivates it.
    /// </summary>
    public void TryClose()
    {
        var windows = _views.Values.OfType<DependencyObject>()
            .Select(view => view as Window ?? Window.GetWindow(view))
            .Where(window => window != null)
            .Distinct()
            .ToList();
        foreach (var window in windows)
        {
            window.Close();
        }
    }

    protected virtual void OnInitialize()
    {
    }

    protected virtual void OnActivate()
    {
    }

    protected virtual void OnDeactivate(bool close)
    {
    }

    protected virtual void OnViewAttached(object view, object context)
    {
    }

    internal void AttachView(object view, object context)
    {
        _views[context ?? DefaultContext] = view;
        OnViewAttached(view, context);
    }

    internal object GetView(object context)
    {
        _views.TryGetValue(context ?? DefaultContext, out var view);
        return view;
    }
}
