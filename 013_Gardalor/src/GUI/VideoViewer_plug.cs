/*
 * Holds two serializable classes. The first is an obsolete generic wrapper whose stored value is
 * the only field that survives serialization. The second is a plugin parameter holder with a
 * single object reference.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;
using Gardalor.Frames;


namespace Gardalor.GUI
{
    [Serializable]
    [Obsolete]
    public class ParameterWithChangeHandler<T> where T : struct
    {
        /// <summary>
        /// OptionalField lets data serialized without this field still deserialize, leaving
        /// default(T).
        /// </summary>
        [OptionalField]
        private T _param;

        /// <summary>
        /// NonSerialized, like the check delegate and owner below, so all three come back null
        /// after deserialization.
        /// </summary>
        [NonSerialized]
        private EventHandler<EventArg<T>> _changeHandler;

        [NonSerialized]
        private ParameterCheckDelegate<T> _parameterCheck;

        [NonSerialized]
        private Object _owner;

        public T GetValue()
        {
            return _param;
        }
    }

#region новые плагины

    [Serializable]
    public class PluginVisualizerParams
    {
        [OptionalField]
        public Object ParamsRef;
    }
#endregion
}
