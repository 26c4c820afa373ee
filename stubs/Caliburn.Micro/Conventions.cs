// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
namespace Caliburn.Micro;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

/// <summary>
/// Finds the view for a view model by name: Xxx.YyyViewModel gives Xxx.YyyView (or, for a
/// ViewModels namespace, the same name under Views), looked up in the view model's assembly and
/// then in the entry assembly.
/// </summary>
internal static class ViewLocator
{
    public static UIElement LocateForModel(object model, object context)
    {
        if (model is UIElement element) return element;

        // A screen's earlier view is shown again when nothing hosts it any more.
        if (model is Screen screen && screen.GetView(context) is FrameworkElement cached
            && !(cached is Window) && cached.Parent == null)
        {
            return cached;
        }

        var viewType = LocateTypeForModelType(model.GetType());
        return viewType == null ? null : (UIElement)Activator.CreateInstance(viewType);
    }

    private static Type LocateTypeForModelType(Type modelType)
    {
        var name = modelType.FullName;
        if (name == null || !name.EndsWith("ViewModel", StringComparison.Ordinal)) return null;
        var viewName = name.Substring(0, name.Length - "Model".Length);
        var names = new[] { viewName, viewName.Replace(".ViewModels.", ".Views.") };
        var assemblies = new[] { modelType.Assembly, Assembly.GetEntryAssembly() }.Where(a => a != null).Distinct();
        return assemblies
            .SelectMany(assembly => names.Select(n => assembly.GetType(n)))
            .FirstOrDefault(type => type != null && typeof(UIElement).IsAssignableFrom(type));
    }
}

/// <summary>
/// Joins a view to its view model: sets the DataContext, applies the naming conventions once per
/// view and attaches the view to the screen.
/// </summary>
internal static class ViewModelBinder
{
    private static readonly DependencyProperty ConventionsAppliedProperty = DependencyProperty.RegisterAttached(
        "ConventionsApplied", typeof(bool), typeof(ViewModelBinder), new PropertyMetadata(false));

    public static void Bind(object model, UIElement view, object context)
    {
        if (view is FrameworkElement element)
        {
            element.DataContext = model;
            if (!(bool)element.GetValue(ConventionsAppliedProperty))
            {
                element.SetValue(ConventionsAppliedProperty, true);
                ApplyConventions(model, element);
            }
        }

        if (model is Screen screen && !ReferenceEquals(screen.GetView(context), view))
        {
            screen.AttachView(view, context);
        }
    }

    /// <summary>
    /// Each named element of the view (not of views nested in it) is joined to the view model
    /// member of the same name: a Button or MenuItem to the method (Click runs it, a
    /// Can&lt;Name&gt; property enables it), otherwise the element to the property.
    /// </summary>
    private static void ApplyConventions(object model, FrameworkElement view)
    {
        var modelType = model.GetType();
        foreach (var element in NamedElements(view))
        {
            var name = element.Name;
            if ((element is ButtonBase || element is MenuItem) && Reflect.Methods(modelType, name).Any())
            {
                new ActionMessage(name, new List<string>(), model).Attach(element, "Click");
                var guard = Reflect.Property(modelType, "Can" + name);
                if (guard != null && guard.PropertyType == typeof(bool))
                {
                    SetBinding(element, UIElement.IsEnabledProperty,
                        new Binding(guard.Name) { Source = model, Mode = BindingMode.OneWay });
                }
                continue;
            }

            var property = Reflect.Property(modelType, name);
            if (property == null) continue;
            switch (element)
            {
                case ToggleButton toggleButton:
                    SetBinding(toggleButton, ToggleButton.IsCheckedProperty, PropertyBinding(property));
                    break;
                case ButtonBase _:
                    break;
                case Selector selector:
                    SetBinding(selector, ItemsControl.ItemsSourceProperty, PropertyBinding(property, BindingMode.OneWay));
                    var selected = Reflect.Property(modelType, "Selected" + Singular(name))
                                   ?? Reflect.Property(modelType, "Selected" + name);
                    if (selected != null)
                    {
                        SetBinding(selector, Selector.SelectedItemProperty, PropertyBinding(selected));
                    }
                    break;
                case ItemsControl itemsControl:
                    SetBinding(itemsControl, ItemsControl.ItemsSourceProperty, PropertyBinding(property, BindingMode.OneWay));
                    break;
                case TextBox textBox:
                    var textBinding = PropertyBinding(property);
                    textBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    SetBinding(textBox, TextBox.TextProperty, textBinding);
                    break;
                case TextBlock textBlock:
                    SetBinding(textBlock, TextBlock.TextProperty, PropertyBinding(property, BindingMode.OneWay));
                    break;
                case ContentControl contentControl:
                    var type = property.PropertyType;
                    var plain = type == typeof(string) || type.IsValueType;
                    SetBinding(contentControl, plain ? ContentControl.ContentProperty : View.ModelProperty,
                        PropertyBinding(property, BindingMode.OneWay));
                    break;
            }
        }
    }

    /// <summary>
    /// Named elements in the view's logical tree. The root is left out (its name names the view)
    /// and nested views (user controls, windows) are not entered: their names are their own.
    /// </summary>
    private static List<FrameworkElement> NamedElements(FrameworkElement view)
    {
        var found = new List<FrameworkElement>();
        var pending = new Stack<object>(LogicalTreeHelper.GetChildren(view).Cast<object>());
        while (pending.Count > 0)
        {
            var node = pending.Pop();
            if (node is FrameworkElement element)
            {
                if (!string.IsNullOrEmpty(element.Name)) found.Add(element);
                if (element is UserControl || element is Window) continue;
            }

            if (node is DependencyObject dependencyObject)
            {
                foreach (var child in LogicalTreeHelper.GetChildren(dependencyObject)) pending.Push(child);
            }
        }

        return found;
    }

    /// <summary>
    /// A binding to the view model property: two-way where it can be written, else one-way.
    /// </summary>
    private static Binding PropertyBinding(PropertyInfo property, BindingMode? mode = null)
    {
        var writable = property.CanWrite && property.GetSetMethod() != null;
        return new Binding(property.Name) { Mode = mode ?? (writable ? BindingMode.TwoWay : BindingMode.OneWay) };
    }

    /// <summary>
    /// A value or binding written in the XAML wins over the convention.
    /// </summary>
    private static void SetBinding(DependencyObject element, DependencyProperty target, Binding binding)
    {
        if (element.ReadLocalValue(target) == DependencyProperty.UnsetValue)
        {
            BindingOperations.SetBinding(element, target, binding);
        }
    }

    private static string Singular(string name)
    {
        if (name.EndsWith("ies", StringComparison.Ordinal)) return name.Substring(0, name.Length - 3) + "y";
        return name.EndsWith("s", StringComparison.Ordinal) ? name.Substring(0, name.Length - 1) : name;
    }
}

/// <summary>
/// View.Model on a ContentControl shows the model through its located view (bound to the model);
/// a model without a view is shown as plain content.
/// </summary>
public static class View
{
    public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
        "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

    public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

    public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

    private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (!(d is ContentControl host) || ReferenceEquals(e.OldValue, e.NewValue)) return;
        if (e.NewValue == null)
        {
            host.Content = null;
            return;
        }

        var view = ViewLocator.LocateForModel(e.NewValue, null);
        if (view == null)
        {
            host.Content = e.NewValue;
            return;
        }

        ViewModelBinder.Bind(e.NewValue, view, null);
        host.Content = view;
    }
}

internal static class Reflect
{
    public static IEnumerable<MethodInfo> Methods(Type type, string name) =>
        type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == name && !m.IsSpecialName && !m.IsGenericMethodDefinition);

    /// <summary>
    /// The public instance property of that name, the most derived one where a property is hidden.
    /// </summary>
    public static PropertyInfo Property(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (property != null && property.GetIndexParameters().Length == 0) return property;
        }

        return null;
    }
}
