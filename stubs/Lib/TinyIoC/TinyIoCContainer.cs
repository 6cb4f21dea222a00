// Stand-in for TinyIoC (not served by any registry here): the container that the program registers its
// services in and resolves them from. Not TinyIoC's own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TinyIoC
{
    /// <summary>
    /// Keeps one registration per service type: either a given instance, or an implementation type that is
    /// built (once, as a singleton) the first time it is resolved, its constructor's parameters resolved in turn.
    /// </summary>
    public class TinyIoCContainer
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Type> _types = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        public void Register<TService>(TService instance) where TService : class
        {
            Register(typeof(TService), instance);
        }

        public void Register<TService, TImplementation>() where TService : class where TImplementation : class, TService
        {
            Register(typeof(TService), typeof(TImplementation));
        }

        public void Register<TService>() where TService : class
        {
            Register(typeof(TService), typeof(TService));
        }

        public void Register(Type serviceType, object instance)
        {
            lock (_lock)
            {
                _types.Remove(serviceType);
                _instances[serviceType] = instance;
            }
        }

        public void Register(Type serviceType, Type implementationType)
        {
            lock (_lock)
            {
                _instances.Remove(serviceType);
                _types[serviceType] = implementationType;
            }
        }

        public bool CanResolve<TService>() where TService : class
        {
            lock (_lock)
            {
                return _instances.ContainsKey(typeof(TService)) || _types.ContainsKey(typeof(TService));
            }
        }

        public TService Resolve<TService>() where TService : class
        {
            return (TService)Resolve(typeof(TService));
        }

        public bool TryResolve<TService>(out TService resolved) where TService : class
        {
            resolved = CanResolve<TService>() ? Resolve<TService>() : null;
            return resolved != null;
        }

        public object Resolve(Type serviceType)
        {
            lock (_lock)
            {
                object instance;
                if (_instances.TryGetValue(serviceType, out instance))
                    return instance;

                Type implementation;
                if (!_types.TryGetValue(serviceType, out implementation))
                {
                    if (serviceType.IsAbstract || serviceType.IsInterface)
                        throw new InvalidOperationException("Unable to resolve type: " + serviceType.FullName);
                    implementation = serviceType;
                }

                // The constructor with the most parameters is used, each parameter resolved from this container.
                var ctor = implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
                if (ctor == null)
                    throw new InvalidOperationException("Unable to resolve type: " + serviceType.FullName);
                var args = ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
                instance = ctor.Invoke(args);
                if (_types.ContainsKey(serviceType))
                    _instances[serviceType] = instance;
                return instance;
            }
        }
    }
}
