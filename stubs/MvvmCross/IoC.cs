// Stand-in for MvvmCross' IoC (package MvvmCross, which NuGet does not serve here): a small working
// container with singletons, lazy singletons, types and constructor injection. Same namespaces and
// signatures as the real package, so the project builds against either.
using System.Reflection;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; internal set; } = new MvxIoCContainer();
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
    }

    public static class MvxIoCProvider
    {
        /// <summary>Starts a new, empty container and makes it Mvx.IoCProvider.</summary>
        public static IMvxIoCProvider Initialize()
        {
            // This stub always replaces the container with an empty one; MvvmCross returns the
            // provider already set up.
            Mvx.IoCProvider = new MvxIoCContainer();
            return Mvx.IoCProvider;
        }
    }

    public class MvxIoCContainer : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> _resolvers = new();
        private readonly object _lock = new();

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lock) return _resolvers.ContainsKey(type);
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            Func<object> resolver;
            lock (_lock)
            {
                // An unregistered type throws InvalidOperationException in this stub; MvvmCross
                // throws its own MvxIoCResolveException.
                if (!_resolvers.TryGetValue(type, out resolver))
                    throw new InvalidOperationException($"Failed to resolve type {type.FullName}");
            }
            return resolver();
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>Uses the constructor with the most parameters that can all be resolved.</summary>
        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)))
                ?? throw new InvalidOperationException($"No constructor of {type.FullName} can be resolved");
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => Register(typeof(TInterface), () => theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => Register(typeof(TInterface), Lazy(theConstructor));

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => Register(typeof(TInterface), Lazy(() => (TInterface)IoCConstruct(typeof(TType))));

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => Register(typeof(TFrom), () => IoCConstruct(typeof(TTo)));

        private Func<object> Lazy<T>(Func<T> constructor)
        {
            var lazy = new Lazy<T>(constructor, LazyThreadSafetyMode.ExecutionAndPublication);
            return () => lazy.Value;
        }

        private void Register(Type type, Func<object> resolver)
        {
            lock (_lock) _resolvers[type] = resolver;
        }
    }
}
