/*
 * Wraps each event processor type known to PluginManager.Instance in a new EventProcessorInfo and
 * returns them as a list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Configurator.TabAutomation.ExternalSystems
{
	internal class EventProcessorsProvider : IEventProcessorsProvider
	{
		public List<EventProcessorInfo> GetEventProcessors()
		{
			return PluginManager.Instance.EventProcessors.Select(type => new EventProcessorInfo(type)).ToList();
		}
	}
}
