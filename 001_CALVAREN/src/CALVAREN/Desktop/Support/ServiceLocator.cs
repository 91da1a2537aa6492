using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

/// <summary>
/// Names the class that implements a component interface (type name, assembly name). The
/// client's assemblies are merged into one, so the type is looked up by its full name.
/// </summary>
[AttributeUsage(AttributeTargets.Interface)]
public sealed class CALVARENComponentAttribute : Attribute
{
    public CALVARENComponentAttribute(string typeName, string assemblyName)
    {
        this.TypeName = typeName;
        this.AssemblyName = assemblyName;
    }

    public string TypeName { get; }

    public string AssemblyName { get; }
}

/// <summary>
/// Creates the implementation a component interface names in its
/// <see cref="CALVARENComponentAttribute"/>. Create and Resolve make a new object each time (a
/// field, a restriction, a screen's writer); GetFacade and GetInstance share one object per
/// interface (the connection, context handler, definition, updater and readers of the loader).
/// </summary>
public static class ServiceLocator
{
    private static readonly ConcurrentDictionary<Type, object> Facades = new ConcurrentDictionary<Type, object>();

    public static T Create<T>() where T : class
    {
        return (T)Activator.CreateInstance(FindType(typeof(T)), true);
    }

    public static T Resolve<T>() where T : class => Create<T>();

    public static T GetFacade<T>() where T : class
    {
        return (T)Facades.GetOrAdd(typeof(T), t => Activator.CreateInstance(FindType(t), true));
    }

    public static T GetInstance<T>() where T : class => GetFacade<T>();

    private static Type FindType(Type contract)
    {
        var component = contract.GetCustomAttribute<CALVARENComponentAttribute>();
        if (component == null)
        {
            throw new InvalidOperationException(contract.FullName + " names no implementation.");
        }

        var type = AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType(component.TypeName, false))
            .FirstOrDefault(t => t != null && contract.IsAssignableFrom(t));
        if (type == null)
        {
            throw new InvalidOperationException("The component " + component.TypeName + " is not available.");
        }

        return type;
    }
}
