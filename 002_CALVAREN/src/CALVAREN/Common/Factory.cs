using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace CALVAREN.Common
{
    /// <summary>
    /// Creates the implementation of an interface from the type and assembly that the interface
    /// names in its [Implement] attribute.
    /// </summary>
    public static class Factory
    {
        private static readonly ConcurrentDictionary<Type, Type> Implementations = new ConcurrentDictionary<Type, Type>();

        public static T CreateObject<T>()
        {
            var type = Implementations.GetOrAdd(typeof(T), FindImplementation);
            return (T)Activator.CreateInstance(type, true);
        }

        private static Type FindImplementation(Type contract)
        {
            var implement = contract.GetCustomAttribute<ImplementAttribute>();
            if (implement == null)
            {
                throw new InvalidOperationException("No implementation is named for " + contract.FullName);
            }

            // The named assemblies are parts of this one; a type not found here is looked up in
            // the assembly named.
            var type = typeof(Factory).Assembly.GetType(implement.TypeName)
                       ?? Type.GetType(implement.TypeName + ", " + implement.AssemblyName, true);

            if (!contract.IsAssignableFrom(type))
            {
                throw new InvalidOperationException(type.FullName + " does not implement " + contract.FullName);
            }

            return type;
        }
    }
}
