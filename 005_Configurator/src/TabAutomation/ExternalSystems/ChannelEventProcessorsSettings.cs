/*
 * Wraps one SecChannel and exposes its per-channel event-processor data through
 * IChannelEventProcessorsSettings: a collection of attached processor ids and a map from processor
 * id to serialized settings bytes. Every method reads or writes the channel object directly, so
 * changes show up on the SecChannel passed in.
 */
using System;
using System.Linq;
using Gardalor.Config;

namespace Configurator.TabAutomation.ExternalSystems
{
	internal class ChannelEventProcessorsSettings : IChannelEventProcessorsSettings
	{
		private readonly SecChannel _secChannel;

		public ChannelEventProcessorsSettings(SecChannel secChannel)
		{
			_secChannel = secChannel;
		}

		public bool IsEventProcessorAttached(Guid eventProcId)
		{
			return _secChannel.AttachedEventProcessors.Any(a => a == eventProcId);
		}

		public void AddAttachedEventProcessor(Guid eventProcId)
		{
			// Adds without checking for an existing entry. Callers test IsEventProcessorAttached
			// first, as ExternalSystemItem.TurnOnExternalSystem does.
			_secChannel.AttachedEventProcessors.Add(eventProcId);
		}

		public bool HasEventProcessorSettings(Guid eventProcId)
		{
			return _secChannel.EventProcessorsSettings.ContainsKey(eventProcId);
		}

		public void AddEmptyEventProcessorSettings(Guid eventProcId)
		{
			// Stores a null value so that the key exists and HasEventProcessorSettings returns
			// true before any settings bytes have been written.
			_secChannel.EventProcessorsSettings.Add(eventProcId, null);
		}

		public void RemoveAttachedEventProcessor(Guid eventProcId)
		{
			_secChannel.AttachedEventProcessors.Remove(eventProcId);
		}

		public void RemoveEventProcessorSettings(Guid eventProcId)
		{
			_secChannel.EventProcessorsSettings.Remove(eventProcId);
		}

		/// <summary>
		/// Overwrites the bytes when the id already has an entry and adds one otherwise.
		/// </summary>
		public void ReplaceSettings(Guid eventProcId, byte[] settings)
		{
			if (_secChannel.EventProcessorsSettings.ContainsKey(eventProcId))
			{
				_secChannel.EventProcessorsSettings[eventProcId] = settings;
			}
			else
			{
				_secChannel.EventProcessorsSettings.Add(eventProcId, settings);
			}
		}

		public bool TryGetSettings(Guid eventProcId, out byte[] deserialyzeData)
		{
			// An entry created by AddEmptyEventProcessorSettings still returns true here, with
			// null bytes.
			return _secChannel.EventProcessorsSettings.TryGetValue(eventProcId, out deserialyzeData);
		}
	}
}
