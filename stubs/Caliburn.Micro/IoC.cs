// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
namespace Caliburn.Micro;

using System;
using System.Collections.Generic;

/// <summary>
/// Service location; BootstrapperBase.Initialize points these at the bootstrapper's container.
/// </summary>
public static class IoC
{
    public static Func<Type, string, object> GetInstance = (service, key) =>
        throw new InvalidOperationException("IoC is not initialized.");

    public static Func<Type, IEnumerable<object>> GetAllInstances = service =>
        throw new InvalidOperationException("IoC is not initialized.");

    public static T Get<T>(string key = null)
    {
        return (T)GetInstance(typeof(T), key);
    }
}
