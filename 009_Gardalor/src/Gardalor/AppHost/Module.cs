namespace Gardalor
{
    /// <summary>What the host tells the modules of a client program (a module's view of IEnvironment).</summary>
    public interface IModuleEnvironment : IEnvironment
    {
    }

    /// <summary>
    /// A module of a client program: it registers its sub-modules and services with the module environment;
    /// the host calls it as any ProductSubmodule.
    /// </summary>
    public abstract class Module : ProductSubmodule
    {
        public virtual void RegisterSubModules(IModuleRegistrator moduleRegistrator, IModuleEnvironment environment)
        {
        }

        public virtual void RegisterServices(IServiceRegistrator serviceRegistrator, IModuleEnvironment environment)
        {
        }

        public sealed override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
        {
            RegisterSubModules(moduleRegistrator, ModuleEnvironment.Of(environment));
        }

        public sealed override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            RegisterServices(serviceRegistrator, ModuleEnvironment.Of(environment));
        }

        private class ModuleEnvironment : IModuleEnvironment
        {
            public static IModuleEnvironment Of(IEnvironment environment)
            {
                return environment as IModuleEnvironment ?? new ModuleEnvironment();
            }
        }
    }

    /// <summary>The forms in which client modules and constructors call the host's registrators and locator.</summary>
    public static class ModuleRegistrationExtensions
    {
        public static void RegisterModule<TModule>(this IModuleRegistrator moduleRegistrator) where TModule : ProductSubmodule, new()
        {
            moduleRegistrator.AddModule<TModule>();
        }

        public static void RegisterService<TService, TImplementation>(this IServiceRegistrator serviceRegistrator) where TImplementation : TService
        {
            serviceRegistrator.RegisterType<TService, TImplementation>();
        }

        public static void RegisterServiceInstance<TService>(this IServiceRegistrator serviceRegistrator, TService instance)
        {
            serviceRegistrator.RegisterInstance(instance);
        }

        public static T Get<T>(this IServiceLocator serviceLocator)
        {
            return serviceLocator.Resolve<T>();
        }

        public static void RegisterSubModule<TModule>(this IModuleRegistrator moduleRegistrator) where TModule : ProductSubmodule, new()
        {
            moduleRegistrator.AddModule<TModule>();
        }

        public static void RegisterSingleton<TService>(this IServiceRegistrator serviceRegistrator, TService instance)
        {
            serviceRegistrator.RegisterInstance(instance);
        }

        public static T GetService<T>(this IServiceLocator serviceLocator)
        {
            return serviceLocator.Resolve<T>();
        }
    }
}
