/*
 * Keeps a channel's event processor data by Guid as two parts, the attached mark and a serialized
 * settings byte array, each added and removed by its own call. TryGetSettings uses the Try
 * pattern, a bool result with the bytes in an out argument.
 */
using System;

namespace Configurator.TabAutomation.ExternalSystems
{
    internal interface IChannelEventProcessorsSettings
    {
        bool IsEventProcessorAttached(Guid eventProcId);

        void AddAttachedEventProcessor(Guid eventProcId);

        bool HasEventProcessorSettings(Guid eventProcId);

        void AddEmptyEventProcessorSettings(Guid eventProcId);

        void RemoveAttachedEventProcessor(Guid eventProcId);

        void RemoveEventProcessorSettings(Guid eventProcId);

        void ReplaceSettings(Guid eventProcId, byte[] settings);

        bool TryGetSettings(Guid eventProcId, out byte[] deserialyzeData);
    }
}
