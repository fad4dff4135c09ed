using System;
using System.Reflection;

namespace Gardalor
{
    /// <summary>
    /// A module of a program run by the app host (ApplicationWorker). The host calls, module by module, first
    /// RegisterSubModules (the modules it needs), then RegisterServices, then RegisterRequestProcessors; the
    /// modules that a module adds are registered before it, so that its own registrations replace theirs.
    /// </summary>
    public abstract class ProductSubmodule
    {
        public virtual void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
        {
        }

        public virtual void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
        }

        public virtual void RegisterRequestProcessors(IRequestProcessorRegistrator requestProcessorRegistrator, IEnvironment environment)
        {
        }
    }

    /// <summary>Where a module adds the modules it needs; each module class is registered once.</summary>
    public interface IModuleRegistrator
    {
        void AddModule<TModule>() where TModule : ProductSubmodule, new();
    }

    /// <summary>Where a module registers its request processors, which the program's network server serves.</summary>
    public interface IRequestProcessorRegistrator
    {
        /// <summary>Every processor class of the assembly that carries a registration attribute.</summary>
        void AddRequestProcessorsFromAssembly(Assembly assembly);

        void RegisterProcessor<TProcessor>();
    }

    /// <summary>What the host tells its modules about the program being run.</summary>
    public interface IEnvironment
    {
    }

    public static class ReflectionHelper
    {
        /// <summary>The assembly of the product that declares the type.</summary>
        public static Assembly GetProductAssembly(Type type)
        {
            return type.Assembly;
        }
    }
}
