// Stand-in for the ERP SDK (see README): creates the implementation of an SDK interface (use cases,
// services). An implementation is one registered for the interface, else the only concrete class
// that implements it among the loaded assemblies.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace Agresso.Foundation
{
    public static class ObjectFactory
    {
        private static readonly ConcurrentDictionary<Type, Type> Implementations = new ConcurrentDictionary<Type, Type>();

        /// <summary>For the stand-in's own services: names the implementation of an interface.</summary>
        internal static void Register<TInterface, TImplementation>() where TImplementation : TInterface
            => Implementations[typeof(TInterface)] = typeof(TImplementation);

        public static T CreateInstance<T>(params object[] args)
            => (T)Activator.CreateInstance(Implementations.GetOrAdd(typeof(T), Find), args);

        public static Lazy<T> CreateInstanceLazy<T>(params object[] args) => new Lazy<T>(() => CreateInstance<T>(args));

        private static Type Find(Type type)
        {
            if (!type.IsInterface && !type.IsAbstract)
                return type;
            var candidates = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(Types)
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t))
                .ToList();
            if (candidates.Count != 1)
                throw new InvalidOperationException($"ObjectFactory: {candidates.Count} implementations of {type.FullName}");
            return candidates[0];
        }

        private static Type[] Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }
    }
}
