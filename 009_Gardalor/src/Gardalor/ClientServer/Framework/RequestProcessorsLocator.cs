using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Gardalor.ClientServer
{
    /// <summary>What the server knows of its request processors: raw ones by request name, typed ones by request type.</summary>
    public interface IProductRequestProcessorsLocator
    {
        RawRequestProcessorRegistration FindRawProcessor(string requestName);

        TypedRequestProcessorRegistration FindTypedProcessor(Type requestType);
    }

    /// <summary>A raw HTTP processor and the flags of its attribute.</summary>
    public class RawRequestProcessorRegistration
    {
        public RawRequestProcessorRegistration(Type processorType, RawRequestProcessorRegInfoAttribute regInfo)
        {
            ProcessorType = processorType;
            RegInfo = regInfo;
        }

        public Type ProcessorType { get; private set; }

        public RawRequestProcessorRegInfoAttribute RegInfo { get; private set; }
    }

    /// <summary>A typed processor, the request type it serves and the flags of its attribute.</summary>
    public class TypedRequestProcessorRegistration
    {
        public TypedRequestProcessorRegistration(Type processorType, Type requestType, RequestProcessorRegInfoAttribute regInfo)
        {
            ProcessorType = processorType;
            RequestType = requestType;
            RegInfo = regInfo;
        }

        public Type ProcessorType { get; private set; }

        public Type RequestType { get; private set; }

        public RequestProcessorRegInfoAttribute RegInfo { get; private set; }
    }

    /// <summary>
    /// Finds the request processors of an assembly by their attributes (RawRequestProcessorRegInfoAttribute,
    /// RequestProcessorRegInfoAttribute) or takes them one by one. Abstract classes are skipped. A later
    /// registration of the same request name or request type replaces the earlier one.
    /// </summary>
    public class RequestProcessorsLocator : IProductRequestProcessorsLocator
    {
        private readonly Dictionary<string, RawRequestProcessorRegistration> _raw =
            new Dictionary<string, RawRequestProcessorRegistration>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<Type, TypedRequestProcessorRegistration> _typed = new Dictionary<Type, TypedRequestProcessorRegistration>();

        public void AddRequestProcessorsFromAssembly(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (var type in types)
            {
                if (type.IsAbstract || type.IsGenericTypeDefinition)
                    continue;
                if (type.IsDefined(typeof(RawRequestProcessorRegInfoAttribute), false) ||
                    type.IsDefined(typeof(RequestProcessorRegInfoAttribute), false))
                    RegisterProcessor(type);
            }
        }

        public void RegisterProcessor<T>()
        {
            RegisterProcessor(typeof(T));
        }

        /// <summary>
        /// Registers a processor class. A typed processor without the attribute gets the attribute's defaults
        /// (every check on).
        /// </summary>
        public void RegisterProcessor(Type type)
        {
            var raw = (RawRequestProcessorRegInfoAttribute)type.GetCustomAttributes(typeof(RawRequestProcessorRegInfoAttribute), false).FirstOrDefault();
            if (raw != null)
            {
                if (!typeof(RequestProcessorBase).IsAssignableFrom(raw.RequestProcessorType ?? type))
                    throw new ArgumentException(type + " is not a RequestProcessorBase");
                if (string.IsNullOrEmpty(raw.RequestName))
                    throw new ArgumentException(type + " has no RequestName");
                _raw[raw.RequestName] = new RawRequestProcessorRegistration(raw.RequestProcessorType ?? type, raw);
                return;
            }
            if (!typeof(TypedRequestProcessor).IsAssignableFrom(type))
                throw new ArgumentException(type + " is not a request processor");
            var regInfo = (RequestProcessorRegInfoAttribute)type.GetCustomAttributes(typeof(RequestProcessorRegInfoAttribute), false).FirstOrDefault()
                          ?? new RequestProcessorRegInfoAttribute();
            var requestType = GetRequestType(type);
            _typed[requestType] = new TypedRequestProcessorRegistration(type, requestType, regInfo);
        }

        public RawRequestProcessorRegistration FindRawProcessor(string requestName)
        {
            RawRequestProcessorRegistration registration;
            return requestName != null && _raw.TryGetValue(requestName, out registration) ? registration : null;
        }

        public TypedRequestProcessorRegistration FindTypedProcessor(Type requestType)
        {
            TypedRequestProcessorRegistration registration;
            return requestType != null && _typed.TryGetValue(requestType, out registration) ? registration : null;
        }

        private static Type GetRequestType(Type processorType)
        {
            for (var t = processorType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(RequestProcessor<>))
                    return t.GetGenericArguments()[0];
            }
            throw new ArgumentException(processorType + " does not derive from RequestProcessor<TRequest>");
        }
    }
}
