/*
 * Serializable reply types for channel state. A ChannelState holds a channel's id, recording flag,
 * analog camera flag and an array of Stream entries, and each Stream names a stream type and its
 * state as strings.
 */
using System;
using System.Runtime.Serialization;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

namespace ConfigStorage.RequestProcessors.ServerSideCommandsProcessors
{

	[Serializable]
	public class ChannelState
	{
		public Guid Id;
		public bool IsRecordingOn;
		public Stream[] StreamsStates;
		/// <summary>
		/// OptionalField lets data serialized without this field still deserialize, with the field
		/// left false.
		/// </summary>
		[OptionalField]
		public bool IsAnalogCameraConnected;

		[NonSerialized]
		private object _rootLock = new object();

		public ChannelState()
		{
		}

		public ChannelState(Guid id, bool isRecordingOn, Stream[] streamsStates, bool isAnalogCameraConnected)
		{
			Id = id;
			IsRecordingOn = isRecordingOn;
			StreamsStates = streamsStates;
			IsAnalogCameraConnected = isAnalogCameraConnected;
		}
	}

	[Serializable]
	public class Stream
	{
		public string Type;
		public string State;

		public Stream()
		{
		}

		public Stream(ChannelStreamTypes streamType, StreamState streamState)
		{
			Type = streamType.ToString();
			State = streamState.ToString();
		}
	}
}
