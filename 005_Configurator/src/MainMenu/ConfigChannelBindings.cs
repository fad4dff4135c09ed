/*
 * Serializable holder for a Guid-keyed dictionary of ChannelBindings; the constructor keeps the
 * given dictionary reference rather than copying it.
 */
using System.Collections.Generic;
using Gardalor.Config;

namespace Configurator.MainMenu
{
    [System.Serializable]
    public class ConfigChannelBindings
    {
        public ConfigChannelBindings(Dictionary<System.Guid, ChannelBindings> bindings)
        {
            Bindings = bindings;
        }

        public Dictionary<System.Guid, ChannelBindings> Bindings { get; }
    }
}
