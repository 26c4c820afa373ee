// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
namespace Caliburn.Micro;

using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

/// <summary>
/// Base for bindable objects: change notices are raised on the UI thread.
/// </summary>
public class PropertyChangedBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
    {
        Execute.OnUIThread(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
    }

    /// <summary>
    /// Names the property by an expression, e.g. NotifyOfPropertyChange(() => IsPlaying).
    /// </summary>
    public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
    {
        var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
        NotifyOfPropertyChange(((MemberExpression)body).Member.Name);
    }

    /// <summary>
    /// Tells bindings that every property may have changed (an empty property name).
    /// </summary>
    public void Refresh()
    {
        NotifyOfPropertyChange(string.Empty);
    }
}
