using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Gardalor.Config;

namespace Configurator
{
    /// <summary>
    /// Binds the types of a channels configuration file (ChannelsConfigEditor's export) and refuses any other: the
    /// configuration's own and its plug-ins' (the assemblies built on the configuration's), enums, and the framework's
    /// values and collections that they keep.
    /// </summary>
    internal sealed class ChannelsConfigBinder : SerializationBinder
    {
        private static readonly HashSet<Type> FrameworkTypes = new HashSet<Type>
        {
            typeof(string), typeof(Guid), typeof(DateTime), typeof(TimeSpan), typeof(decimal), typeof(Nullable<>),
            typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>),
            typeof(TimeZoneInfo), typeof(TimeZoneInfo.AdjustmentRule), typeof(TimeZoneInfo.TransitionTime)
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // A type forwarded from an older assembly is found among the loaded ones, as SerializationHelper finds it.
            var type = Type.GetType(typeName + ", " + assemblyName, false)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(typeName)).FirstOrDefault(found => found != null);
            if (type == null || !IsAdmitted(type))
                throw new SerializationException("A channels configuration holds no " + typeName);
            return type;
        }

        private static bool IsAdmitted(Type type)
        {
            if (type.IsArray)
                return IsAdmitted(type.GetElementType());
            if (type.IsGenericType && !type.GetGenericArguments().All(IsAdmitted))
                return false;
            if (type.IsPrimitive || type.IsEnum)
                return true;
            var model = typeof(ChannelsConfig).Assembly;
            // A dictionary keeps its key type's default comparer.
            if (type.Assembly == typeof(object).Assembly)
                return FrameworkTypes.Contains(type.IsGenericType ? type.GetGenericTypeDefinition() : type)
                    || type.IsGenericType && typeof(EqualityComparer<>).MakeGenericType(type.GetGenericArguments()[0]).IsAssignableFrom(type);
            return type.Assembly == model || type.Assembly.GetReferencedAssemblies().Any(name => name.Name == model.GetName().Name);
        }
    }
}
