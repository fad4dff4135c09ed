/*
 * Two request processors run a plugin command, received as serialized bytes, against the analyzers
 * of a list of channels. Both build a map from channel id to that channel's result. The current
 * processor deserializes the command once during initialization and returns the dictionary as its
 * single result. The obsolete one does everything in one call and writes the output itself: first
 * a header object with the chunk count, then the serialized dictionary in slices of at most 8 MiB,
 * each slice prefixed by its length. In both, a channel that fails still gets an entry with a null
 * value.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// DO NOT CHANGE CLASS NAME. /// GORIZONID_PLUGINS_INTERFACE_CLASS /// Необходимо для коммуникации плагинов внутри процесса Gardalor.ClientServerHost.exe с расширенными действиями каналов Горизонта.
	/// </summary>
	[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false)]
	internal class ExecutePluginCommandRequestProcessor : SingleObjectRequestProcessor<ExecutePluginCommandRequest, object>
	{
		private object _commandObject;
		private readonly IChannelAnalyserProvider _channelAnalysersProvider;

		protected override bool IsBigResult { get; } = true;

		public ExecutePluginCommandRequestProcessor(IChannelAnalyserProvider channelAnalysersProvider)
		{
			_channelAnalysersProvider = channelAnalysersProvider;
		}

		public override string ToString()
		{
			return "ExecutePluginCommandRequestProcessor";
		}
		
		protected override void Initialize(ExecutePluginCommandRequest request)
		{
			base.Initialize(request);

			var command = request.Command;
			// A deserialization failure is rethrown with the original exception as its inner
			// exception, so processing never runs without a command object.
			try
			{
				using (var stream = new MemoryStream(command.ObjectBytes))
					_commandObject = SerializationHelper.Deserialize(stream);
			}
			catch (Exception ex)
			{
				throw new GardalorException("Не удалось десерелизовать объект плагинской команды", ex);
			}
		}

		protected override object ProcessAndGetResult(ExecutePluginCommandRequest request)
		{
			// Null when deserialization produced no object; no channel is contacted in that case.
			if (_commandObject == null)
				return null;

			var command = request.Command;
			var resDic = new Dictionary<Guid, object>();
			var exs = new List<Exception>();
			
			foreach (var channelId in command.ChannelIds)
			{
				try
				{
					// A channel with no analyzer yields null through the null-conditional call and
					// is recorded as null, the same as a failing channel.
					var res = _channelAnalysersProvider.GetChannelAnalyzer(channelId)?.ExecuteCommand(command.ClientId, command.PluginId, _commandObject);
					// A channel id listed twice makes this Add throw; the Add in the catch then
					// throws too, and that exception ends the method.
					resDic.Add(channelId, res);
				}
				catch (Exception ex)
				{
					resDic.Add(channelId, null);
					exs.Add(ex);
				}
			}
			
			// Per-channel errors are collected and logged once, after every channel has run, and
			// they do not fail the request.
			if (exs.Count > 0)
				Logger.LogException(new AggregateException("Во время выполнения плагинских комманд были замечены неперехваченные исключения.", exs), "Errors while execute plugin commands.");

			return resDic;
		}
	}
	
	/// <summary>
	/// DO NOT CHANGE CLASS NAME. /// GORIZONID_PLUGINS_INTERFACE_CLASS /// Необходимо для коммуникации плагинов с клиентом Горизонта.
	/// </summary>
	[Obsolete("Оставлено для совместимости! Используй ExecutePluginCommandRequestProcessor. Ноябрь 2017.")]
	[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false)]
	internal class PluginCommandRequestProcessor : RequestProcessor<PluginCommandRequest>
	{
		private readonly PlatformServicesProvider _platformServicesProvider;
		private readonly IChannelAnalyserProvider _channelAnalysersProvider;

		public PluginCommandRequestProcessor(PlatformServicesProvider platformServicesProvider, IChannelAnalyserProvider channelAnalysersProvider)
		{
			_platformServicesProvider = platformServicesProvider;
			_channelAnalysersProvider = channelAnalysersProvider;
		}

		/// <summary>
		/// Sends one block as the header bytes built from count, followed by count bytes of
		/// outputBytes starting at offset, in a single write.
		/// </summary>
		private void WriteData(ChunkedWriter windowedStreamWriter, byte[] outputBytes, int offset, int count)
		{
			var countBytes = FrameHeaderBuilder.GetBytes(count);
			var bytesToSend = new byte[countBytes.Length + count];
			Buffer.BlockCopy(countBytes, 0, bytesToSend, 0, countBytes.Length);
			Buffer.BlockCopy(outputBytes, offset, bytesToSend, countBytes.Length, count);
			windowedStreamWriter.Write(bytesToSend, 0, bytesToSend.Length, false);
		}

		public override string ToString()
		{
			return "PluginCommandRequestProcessor";
		}

		protected override void ProcessRequestInternal(PluginCommandRequest request)
		{
			const int SendChunkSize = 8388608;
			var command = request.Command;

			object commandObject;
			try
			{
				// Unlike the newer processor, a command that cannot be read is only logged, and
				// nothing is written to the output stream.
				commandObject = SerializationHelper.Deserialize(new MemoryStream(command.ObjectBytes));
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, "gjktu8rtyfsgsklty");
				return;
			}

			var resDic = new Dictionary<Guid, object>();
			foreach (var channelId in command.ChannelIds)
			{
				try
				{
					var res = _channelAnalysersProvider.GetChannelAnalyzer(channelId)?.ExecuteCommand(command.ClientId, command.PluginId, commandObject);
					resDic.Add(channelId, res);
				}
				catch (Exception ex)
				{
					resDic.Add(channelId, null);
					Logger.LogException(ex, "fuit78466e4treg");
				}
			}
			var resultBytes = SerializationHelper.TrySerialize(resDic);
			// Ceiling division: a 20,000,000-byte result gives (20,000,000 + 8,388,607) /
			// 8,388,608 = 3 chunks, and an empty result gives 0.
			var chunksCount = (resultBytes.Length + SendChunkSize - 1) / SendChunkSize;
			// Written first so the receiver knows how many data blocks follow.
			var packageBytes = SerializationHelper.TrySerialize((object)new LargePayloadWrapper(chunksCount));

			using (var windowedStreamWriter = _platformServicesProvider.GetStreamWriterFactory().CreateChunkedWriter(OutputStream, 5, 0))
			{
				WriteData(windowedStreamWriter, packageBytes, 0, packageBytes.Length);
				for (int pos = 0; pos < resultBytes.Length; pos += SendChunkSize)
				{
					// Full slices until the remainder: 20,000,000 bytes go out as 8,388,608,
					// 8,388,608 and 3,222,784.
					var count = (pos + SendChunkSize <= resultBytes.Length) ? (SendChunkSize) : (resultBytes.Length - pos);
					WriteData(windowedStreamWriter, resultBytes, pos, count);
				}
			}
		}
	}
}
