using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor
{
    /// <summary>What a program's builder and modules resolve their services from.</summary>
    public interface IServiceLocator
    {
        T Resolve<T>();

        object Resolve(Type serviceType);

        /// <summary>The service, or null when nothing is registered for it and it is no creatable IService class.</summary>
        object TryResolve(Type serviceType);
    }

    /// <summary>Where modules register their services (see ProductSubmodule.RegisterServices).</summary>
    public interface IServiceRegistrator
    {
        /// <summary>TService resolves to TImplementation, created by the container; a later registration replaces it.</summary>
        void RegisterType<TService, TImplementation>() where TImplementation : TService;

        /// <summary>TService resolves to this instance.</summary>
        void RegisterInstance<TService>(TService instance);
    }

    /// <summary>
    /// The app host's service container. A service resolves to its registered instance, else to its registered
    /// implementation, else (for a class that implements IService and is not abstract) to the class itself.
    /// Implementations are created through their public constructor with the most parameters that all resolve
    /// (a parameter with a default value may stay unresolved). How many instances are made follows
    /// ServiceRegModeAttribute on the implementation (else on the service type): Singleton, the default, shares
    /// one instance per implementation class, so two services mapped to one class get the same object;
    /// InstancePerResolve makes a new one each time.
    /// </summary>
    public class ServiceContainer : IServiceLocator, IServiceRegistrator
    {
        private readonly object _sync = new object();
        private readonly Dictionary<Type, Type> _mappings = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();

        public void RegisterType<TService, TImplementation>() where TImplementation : TService
        {
            RegisterType(typeof(TService), typeof(TImplementation));
        }

        public void RegisterType(Type serviceType, Type implementationType)
        {
            lock (_sync)
            {
                _instances.Remove(serviceType);
                _mappings[serviceType] = implementationType;
            }
        }

        public void RegisterInstance<TService>(TService instance)
        {
            RegisterInstance(typeof(TService), instance);
        }

        public void RegisterInstance(Type serviceType, object instance)
        {
            lock (_sync)
            {
                _mappings.Remove(serviceType);
                _instances[serviceType] = instance;
            }
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type serviceType)
        {
            var service = TryResolve(serviceType);
            if (service == null)
                throw new InvalidOperationException("No service is registered for " + serviceType.FullName);
            return service;
        }

        public object TryResolve(Type serviceType)
        {
            lock (_sync)
            {
                return TryResolve(serviceType, new List<Type>());
            }
        }

        private object TryResolve(Type serviceType, List<Type> resolving)
        {
            object instance;
            if (_instances.TryGetValue(serviceType, out instance))
                return instance;
            Type implementation;
            if (_mappings.TryGetValue(serviceType, out implementation))
            {
                // A service mapped onto another service resolves as that one.
                if (implementation != serviceType && !IsCreatable(implementation))
                    return TryResolve(implementation, resolving);
            }
            else if (IsCreatable(serviceType) && typeof(IService).IsAssignableFrom(serviceType))
                implementation = serviceType;
            else
                return null;

            bool singleton = GetMode(implementation, serviceType) == ServiceRegModeAttribute.Mode.Singleton;
            if (singleton && _singletons.TryGetValue(implementation, out instance))
                return instance;
            if (resolving.Contains(implementation))
                throw new InvalidOperationException("Circular dependency: " + string.Join(" -> ", resolving.Concat(new[] { implementation }).Select(t => t.Name)));
            resolving.Add(implementation);
            try
            {
                instance = Create(implementation, resolving);
            }
            finally
            {
                resolving.Remove(implementation);
            }
            if (singleton)
                _singletons[implementation] = instance;
            return instance;
        }

        private object Create(Type implementation, List<Type> resolving)
        {
            string missing = null;
            foreach (var constructor in implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                var args = new object[parameters.Length];
                missing = null;
                for (int i = 0; i < parameters.Length && missing == null; i++)
                {
                    args[i] = TryResolve(parameters[i].ParameterType, resolving);
                    if (args[i] == null)
                    {
                        if (parameters[i].HasDefaultValue)
                            args[i] = parameters[i].DefaultValue;
                        else
                            missing = parameters[i].ParameterType.FullName;
                    }
                }
                if (missing == null)
                    return constructor.Invoke(args);
            }
            throw new InvalidOperationException("Cannot create " + implementation.FullName +
                                                (missing == null ? ": it has no public constructor" : ": no service for " + missing));
        }

        private static bool IsCreatable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters;
        }

        private static ServiceRegModeAttribute.Mode GetMode(Type implementation, Type serviceType)
        {
            var attribute = (ServiceRegModeAttribute)Attribute.GetCustomAttribute(implementation, typeof(ServiceRegModeAttribute))
                            ?? (ServiceRegModeAttribute)Attribute.GetCustomAttribute(serviceType, typeof(ServiceRegModeAttribute));
            return attribute == null ? ServiceRegModeAttribute.Mode.Singleton : attribute.RegMode;
        }
    }
}
