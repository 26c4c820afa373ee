// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
namespace Caliburn.Micro;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

public interface IWindowManager
{
    /// <summary>
    /// Shows the view model's view as a modal window and returns its dialog result.
    /// </summary>
    bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

    /// <summary>
    /// Shows the view model's view as a window and returns at once.
    /// </summary>
    void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
}

/// <summary>
/// Shows view models in windows: the located view (a Window, or wrapped in one) is bound to the
/// model, owned by the active window, titled by DisplayName unless the view sets a title; a
/// screen is activated before it shows and deactivated (closed) when its window closes. Settings
/// are window property values by name.
/// </summary>
public class WindowManager : IWindowManager
{
    public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
    {
        return CreateWindow(rootModel, context, settings).ShowDialog();
    }

    public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
    {
        CreateWindow(rootModel, context, settings).Show();
    }

    private static Window CreateWindow(object rootModel, object context, IDictionary<string, object> settings)
    {
        var view = ViewLocator.LocateForModel(rootModel, context)
                   ?? throw new InvalidOperationException($"No view found for {rootModel.GetType().FullName}.");
        var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
        ViewModelBinder.Bind(rootModel, view, context);

        if (rootModel is IScreen && window.ReadLocalValue(Window.TitleProperty) == DependencyProperty.UnsetValue)
        {
            BindingOperations.SetBinding(window, Window.TitleProperty,
                new Binding(nameof(IScreen.DisplayName)) { Source = rootModel, Mode = BindingMode.OneWay });
        }

        var owner = InferOwner(window);
        if (owner != null)
        {
            window.Owner = owner;
        }
        else if (window.WindowStartupLocation == WindowStartupLocation.CenterOwner)
        {
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        if (settings != null)
        {
            foreach (var setting in settings)
            {
                window.GetType().GetProperty(setting.Key)?.SetValue(window, setting.Value);
            }
        }

        if (rootModel is IScreen screen)
        {
            screen.Activate();
            window.Closed += (sender, e) => screen.Deactivate(true);
        }

        return window;
    }

    private static Window InferOwner(Window window)
    {
        var application = Application.Current;
        if (application == null) return null;
        var active = application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && !ReferenceEquals(w, window));
        if (active != null) return active;
        var main = application.MainWindow;
        return main != null && !ReferenceEquals(main, window) && main.IsVisible ? main : null;
    }
}
