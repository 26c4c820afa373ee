// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
namespace Caliburn.Micro;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;

/// <summary>
/// cal:Message.Attach joins events of an element to view model methods. Messages are separated
/// by ';' and written "[Event E] = [Action M(p1, p2)]", or "M(p1, p2)" / "M" for the element's
/// usual event (Click for buttons and menu items, SelectionChanged for selectors, TextChanged for
/// text boxes, otherwise Loaded). Parameters: $eventArgs, $source, $dataContext,
/// $executionContext, $view, or a literal ('quoted' or bare) converted to the parameter's type.
/// </summary>
public static class Message
{
    public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
        "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

    public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

    public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

    private static readonly Regex LongForm = new Regex(
        @"^\[\s*Event\s+(?<event>\w+)\s*\]\s*=\s*\[\s*Action\s+(?<method>\w+)\s*(\((?<parameters>.*)\))?\s*\]$",
        RegexOptions.IgnoreCase | RegexOptions.Singleline);

    private static readonly Regex ShortForm = new Regex(
        @"^(?<method>\w+)\s*(\((?<parameters>.*)\))?$", RegexOptions.Singleline);

    private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (!(d is FrameworkElement element) || !(e.NewValue is string text)) return;
        foreach (var part in Split(text, ';'))
        {
            var match = LongForm.Match(part);
            var eventName = match.Success ? match.Groups["event"].Value : DefaultEvent(element);
            if (!match.Success) match = ShortForm.Match(part);
            if (!match.Success) throw new ArgumentException($"Cannot read the message '{part}'.");
            var parameters = match.Groups["parameters"].Success ? Split(match.Groups["parameters"].Value, ',') : new List<string>();
            new ActionMessage(match.Groups["method"].Value, parameters, null).Attach(element, eventName);
        }
    }

    private static string DefaultEvent(FrameworkElement element)
    {
        switch (element)
        {
            case ButtonBase _:
            case MenuItem _:
                return "Click";
            case Selector _:
                return "SelectionChanged";
            case TextBox _:
                return "TextChanged";
            default:
                return "Loaded";
        }
    }

    /// <summary>
    /// Splits at the separator outside quotes and brackets; parts are trimmed, empty ones dropped.
    /// </summary>
    private static List<string> Split(string text, char separator)
    {
        var parts = new List<string>();
        var current = new StringBuilder();
        var depth = 0;
        char quote = '\0';
        foreach (var c in text)
        {
            if (quote != '\0') { if (c == quote) quote = '\0'; }
            else if (c == '\'' || c == '"') quote = c;
            else if (c == '(' || c == '[') depth++;
            else if (c == ')' || c == ']') depth--;
            else if (c == separator && depth == 0)
            {
                parts.Add(current.ToString().Trim());
                current.Clear();
                continue;
            }

            current.Append(c);
        }

        parts.Add(current.ToString().Trim());
        return parts.Where(p => p.Length > 0).ToList();
    }
}

/// <summary>
/// One event-to-method join. When the event fires, the target is the nearest DataContext, from
/// the element up through its parents, that has the method (or the view model the convention
/// fixed); a false Can&lt;Method&gt; property stops the call; InvokeAction runs it.
/// </summary>
public class ActionMessage
{
    /// <summary>
    /// Runs an action whose context is complete; the bootstrapper may replace it.
    /// </summary>
    public static Action<ActionExecutionContext> InvokeAction = context =>
    {
        var values = MessageBinder.DetermineParameters(context, context.Method.GetParameters());
        try
        {
            context.Method.Invoke(context.Target, values);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    };

    private readonly object _target;

    internal ActionMessage(string methodName, IList<string> parameters, object target)
    {
        MethodName = methodName;
        Parameters = parameters;
        _target = target;
    }

    public string MethodName { get; }

    /// <summary>
    /// The parameters as written, e.g. "$executionContext" or "'text'".
    /// </summary>
    internal IList<string> Parameters { get; }

    internal void Attach(FrameworkElement element, string eventName)
    {
        var eventInfo = element.GetType().GetEvent(eventName)
                        ?? throw new ArgumentException($"{element.GetType().Name} has no event {eventName}.");
        var trigger = new Trigger(this, element);
        eventInfo.AddEventHandler(element, Delegate.CreateDelegate(eventInfo.EventHandlerType, trigger, Trigger.OnEventMethod));
    }

    private void Invoke(FrameworkElement source, object eventArgs)
    {
        var context = new ActionExecutionContext { Message = this, Source = source, EventArgs = eventArgs };
        DependencyObject view = source;
        var target = _target ?? FindTarget(source, out view);
        if (target == null)
        {
            throw new InvalidOperationException($"No target found for method {MethodName}.");
        }

        context.Target = target;
        context.View = view;
        context.Method = SelectMethod(target.GetType(), context);
        var guard = Reflect.Property(target.GetType(), "Can" + MethodName);
        if (guard != null && guard.PropertyType == typeof(bool))
        {
            context.CanExecute = () => (bool)guard.GetValue(target);
        }

        if (context.CanExecute != null && !context.CanExecute()) return;
        InvokeAction(context);
    }

    private object FindTarget(DependencyObject source, out DependencyObject view)
    {
        for (var node = source; node != null; node = ParentOf(node))
        {
            var dataContext = (node as FrameworkElement)?.DataContext ?? (node as FrameworkContentElement)?.DataContext;
            if (dataContext != null && Reflect.Methods(dataContext.GetType(), MethodName).Any())
            {
                view = node;
                return dataContext;
            }
        }

        view = null;
        return null;
    }

    /// <summary>
    /// The logical parent, or the visual one inside templates (where no logical parent is set).
    /// </summary>
    private static DependencyObject ParentOf(DependencyObject node) =>
        LogicalTreeHelper.GetParent(node)
        ?? (node is Visual || node is Visual3D ? VisualTreeHelper.GetParent(node) : null);

    /// <summary>
    /// Among methods of that name, the first (as many parameters as written first) whose
    /// parameters take the written values.
    /// </summary>
    private MethodInfo SelectMethod(Type targetType, ActionExecutionContext context)
    {
        var candidates = Reflect.Methods(targetType, MethodName)
            .OrderBy(m => m.GetParameters().Length == Parameters.Count ? 0 : 1)
            .ThenBy(m => m.GetParameters().Length)
            .ToList();
        return candidates.FirstOrDefault(m => MessageBinder.Fits(context, m.GetParameters())) ?? candidates.First();
    }

    private class Trigger
    {
        public static readonly MethodInfo OnEventMethod = typeof(Trigger).GetMethod(nameof(OnEvent));
        private readonly ActionMessage _message;
        private readonly FrameworkElement _element;

        public Trigger(ActionMessage message, FrameworkElement element)
        {
            _message = message;
            _element = element;
        }

        public void OnEvent(object sender, EventArgs e) => _message.Invoke(_element, e);
    }
}

/// <summary>
/// What an action runs with: the message, the element that raised the event, its event args, the
/// target object and method, the view where the target was found and the guard.
/// </summary>
public class ActionExecutionContext
{
    public ActionMessage Message { get; set; }

    public FrameworkElement Source { get; set; }

    public object EventArgs { get; set; }

    public object Target { get; set; }

    public MethodInfo Method { get; set; }

    public DependencyObject View { get; set; }

    public Func<bool> CanExecute { get; set; }
}

/// <summary>
/// Turns a message's written parameters into the values a method takes.
/// </summary>
public static class MessageBinder
{
    /// <summary>
    /// One value per parameter: the written one converted to the parameter's type; where none is
    /// written, the context itself for an ActionExecutionContext parameter, else the parameter's
    /// default.
    /// </summary>
    public static object[] DetermineParameters(ActionExecutionContext context, ParameterInfo[] requiredParameters)
    {
        var written = context.Message?.Parameters ?? new List<string>();
        var values = new object[requiredParameters.Length];
        for (var i = 0; i < requiredParameters.Length; i++)
        {
            var parameter = requiredParameters[i];
            var type = parameter.ParameterType;
            if (i < written.Count) values[i] = Coerce(Resolve(written[i], context), type);
            else if (type != typeof(object) && type.IsInstanceOfType(context)) values[i] = context;
            else if (parameter.HasDefaultValue) values[i] = parameter.DefaultValue;
            else values[i] = DefaultOf(type);
        }

        return values;
    }

    internal static bool Fits(ActionExecutionContext context, ParameterInfo[] parameters)
    {
        var written = context.Message.Parameters;
        if (written.Count > parameters.Length) return false;
        for (var i = 0; i < written.Count; i++)
        {
            var type = parameters[i].ParameterType;
            var value = Resolve(written[i], context);
            if (value == null) { if (type.IsValueType && Nullable.GetUnderlyingType(type) == null) return false; }
            else if (!type.IsInstanceOfType(value)
                     && !(value is string && TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string))))
            {
                return false;
            }
        }

        return true;
    }

    private static object Resolve(string written, ActionExecutionContext context)
    {
        if (written.StartsWith("$", StringComparison.Ordinal))
        {
            switch (written.ToLowerInvariant())
            {
                case "$eventargs": return context.EventArgs;
                case "$source": return context.Source;
                case "$datacontext": return context.Source?.DataContext;
                case "$executioncontext": return context;
                case "$view": return context.View;
                default: throw new ArgumentException($"Unknown special value {written}.");
            }
        }

        if (written.Length >= 2 && (written[0] == '\'' || written[0] == '"') && written[written.Length - 1] == written[0])
        {
            return written.Substring(1, written.Length - 2);
        }

        return written;
    }

    private static object Coerce(object value, Type type)
    {
        if (value == null) return DefaultOf(type);
        if (type.IsInstanceOfType(value)) return value;
        var converter = TypeDescriptor.GetConverter(type);
        if (value is string text && converter.CanConvertFrom(typeof(string)))
        {
            return converter.ConvertFromInvariantString(text);
        }

        return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
    }

    private static object DefaultOf(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;
}
