/*
 * Supplies the event processors as a List of EventProcessorInfo.
 */
using System.Collections.Generic;

namespace Configurator.TabAutomation.ExternalSystems
{
    internal interface IEventProcessorsProvider
    {
        List<EventProcessorInfo> GetEventProcessors();
    }
}
