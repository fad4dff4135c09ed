using System;

namespace Configurator.TabAutomation.ExternalSystems
{
    /// <summary>
    /// An event processor type that the client's plug-ins registered (an external system the
    /// channel can be attached to), with its display name as the plug-in's attributes give it.
    /// </summary>
    internal class EventProcessorInfo : PluginDefinition
    {
        public EventProcessorInfo(Type processorType)
            : base(processorType)
        {
        }

        public Type ProcessorType
        {
            get { return PluginType; }
        }

        public string DisplayName
        {
            get { return PluginName; }
        }
    }
}
