/*
 * Tracks the latest connection state of each stream type of a device from raw connection events
 * and reports an overall status from them. ProcessEvent expands each event's stream-type mask into
 * single stream types and stores one status entry per type in a lock-guarded dictionary. It raises
 * a change of StreamTypesActions so bound views reload the list. GetConnectionStatus then folds
 * those entries into Success, Undefined, Error or Warning, and the video streams decide between
 * the last three.
 */
namespace Configurator.Diagnostic.LogVisualizer.ViewModel
{
    using Gardalor.IpDevices;
    using Gardalor.RealTimeFrameProviding;
    using Annotations;
    using Configurator.Diagnostic.ConnectionStatus;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using LiveLogVisualizerStrings = Localization.Strings.Configurator.LiveLogVisualizer;
    using LogVisualizerStrings = Localization.Strings.Configurator.CamDiagnostic.LogVisualizer;

    internal class StreamTypesConnectionStatusViewModel : INotifyPropertyChanged, IStreamConnectionValidator
    {
        /// <summary>
        /// One entry per single stream type. Failure and success events replace an entry with a new
        /// object, while a connection attempt only flags an existing one. Every read and write of
        /// this dictionary in the class takes _lockObj.
        /// </summary>
        private readonly Dictionary<ChannelStreamTypes, CurrentActionViewModel> _streamTypesToActions = new Dictionary<ChannelStreamTypes, CurrentActionViewModel>();
        private readonly object _lockObj = new object();

        public event PropertyChangedEventHandler PropertyChanged;

        public List<CurrentActionViewModel> StreamTypesActions
        {
            get
            {
                // Returns a new list on each call, a snapshot that callers can enumerate while the
                // dictionary keeps changing. The entries themselves are shared, not copied.
                lock (_lockObj)
                {
                    return _streamTypesToActions.Values.ToList();
                }
            }
        }

        /// <summary>
        /// Clears the processing flag on every current entry through the snapshot, which changes
        /// the stored entries themselves. No change of StreamTypesActions is raised here.
        /// </summary>
        public void Stop()
        {
            foreach (var action in StreamTypesActions)
            {
                action.IsProccessing = false;
            }
        }

        private void AddOrChange(ChannelStreamTypes streamType, CurrentActionViewModel viewModel)
        {
            lock (_lockObj)
            {
                if (_streamTypesToActions.ContainsKey(streamType))
                {
                    _streamTypesToActions[streamType] = viewModel;
                }
                else
                {
                    _streamTypesToActions.Add(streamType, viewModel);
                }
            }

            // Raised after the lock is released and on every call, even when an existing stream
            // type was only overwritten.
            OnPropertyChanged(nameof(StreamTypesActions));
        }

        public void ProcessEvent(RawEvent rawEvent)
        {
            // Each type test is independent. Events of any other type change nothing.
            if (rawEvent is DeviceConnectionAttemptEvent connectionAttempt)
            {
                ProcessDeviceConnectionAttemptEvent(connectionAttempt);
            }

            if (rawEvent is DeviceEstablishedPhysicalConnectionEvent connected)
            {
                ProcessDeviceEstablishedConnectionEvent(connected);
            }

            if (rawEvent is DeviceUnauthorizedErrorEvent authError)
            {
                ProcessDeviceUnauthorizedEvent(authError);
            }

            if (rawEvent is DeviceConnectionUnknownErrorEvent connectionError)
            {
                ProcessDeviceConnectionUnknownErrorEvent(connectionError);
            }

            if (rawEvent is DeviceReceiveDataUnknownErrorEvent receivingError)
            {
                ProcessDeviceReceivingDataUnknownEvent(receivingError);
            }

            if (rawEvent is DeviceNoDataConnectionEvent connectionLost)
            {
                ProcessDeviceNoDataConnectionEvent(connectionLost);
            }

            if (rawEvent is DeviceNextConnectionAttemptWillBeEvent nextConnectionAttempt)
            {
                ProcessDeviceNextConnectionAttemptWillBeEvent(nextConnectionAttempt);
            }
        }

        private void ProcessDeviceNextConnectionAttemptWillBeEvent(DeviceNextConnectionAttemptWillBeEvent nextConnectionAttempt)
        {
            // The mask may hold several stream types. Each one gets its own failed entry, which
            // replaces whatever entry that type had before.
            foreach (var streamType in StreamTypesToEnumerableStreamTypeConverter.Convert(nextConnectionAttempt.StreamTypesMask))
            {
                var action = new CurrentActionViewModel(StreamTypeToNameConverter.Convert(streamType), "")
                {
                    IsSuccess = false,
                    Advice = LogVisualizerStrings.NextConnectionWillBeAdvice
                };
                AddOrChange(streamType, action);
            }
        }

        private void ProcessDeviceNoDataConnectionEvent(DeviceNoDataConnectionEvent connectionLost)
        {
            // Loss of data is shown with the same advice as a scheduled reconnection.
            foreach (var streamType in StreamTypesToEnumerableStreamTypeConverter.Convert(connectionLost.StreamTypesMask))
            {
                var action = new CurrentActionViewModel(StreamTypeToNameConverter.Convert(streamType), "")
                {
                    IsSuccess = false,
                    Advice = LogVisualizerStrings.NextConnectionWillBeAdvice
                };
                AddOrChange(streamType, action);
            }
        }

        private void ProcessDeviceReceivingDataUnknownEvent(DeviceReceiveDataUnknownErrorEvent receivingError)
        {
            foreach (var streamType in StreamTypesToEnumerableStreamTypeConverter.Convert(receivingError.StreamTypesMask))
            {
                var streamName = StreamTypeToNameConverter.Convert(streamType);
                // Both audio stream types get audio-specific advice. Every other type, video
                // included, gets the general receive-error advice.
                var advice = streamType == ChannelStreamTypes.AudioStreaming || streamType == ChannelStreamTypes.SecondAudioStreaming
                    ? LogVisualizerStrings.ReceivingAudioDataUnknownErrorAdvice
                    : LogVisualizerStrings.ReceivingDataUnknownErrorAdvice;
                var action = new CurrentActionViewModel(streamName, "")
                {
                    IsSuccess = false,
                    Advice = advice
                };
                AddOrChange(streamType, action);
            }
        }

        private void ProcessDeviceConnectionUnknownErrorEvent(DeviceConnectionUnknownErrorEvent connectionError)
        {
            foreach (var streamType in StreamTypesToEnumerableStreamTypeConverter.Convert(connectionError.StreamTypesMask))
            {
                var action = new CurrentActionViewModel(StreamTypeToNameConverter.Convert(streamType), "")
                {
                    IsSuccess = false,
                    Advice = LogVisualizerStrings.ConnectionUnknownErrorAdvice
                };
                AddOrChange(streamType, action);
            }
        }

        private void ProcessDeviceUnauthorizedEvent(DeviceUnauthorizedErrorEvent authError)
        {
            // The advice text comes from the live log strings, not from the diagnostic strings
            // used by the other handlers.
            foreach (var streamType in StreamTypesToEnumerableStreamTypeConverter.Convert(authError.StreamTypesMask))
            {
                var action = new CurrentActionViewModel(StreamTypeToNameConverter.Convert(streamType), "")
                {
                    IsSuccess = false,
                    Advice = LiveLogVisualizerStrings.UnauthorizedError
                };
                AddOrChange(streamType, action);
            }
        }

        private void ProcessDeviceEstablishedConnectionEvent(DeviceEstablishedPhysicalConnectionEvent connected)
        {
            // Success entries carry no advice, so a reconnect drops any earlier advice for that
            // stream.
            foreach (var streamType in StreamTypesToEnumerableStreamTypeConverter.Convert(connected.StreamTypesMask))
            {
                var action = new CurrentActionViewModel(StreamTypeToNameConverter.Convert(streamType), "")
                {
                    IsSuccess = true
                };
                AddOrChange(streamType, action);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this keeps existing entries, so a stream's last success state
        /// and advice survive while it is retried. Only the processing flag changes.
        /// </summary>
        private void ProcessDeviceConnectionAttemptEvent(DeviceConnectionAttemptEvent connectionAttempt)
        {
            var added = false;
            foreach (var streamType in StreamTypesToEnumerableStreamTypeConverter.Convert(connectionAttempt.StreamTypesMask))
            {
                var streamName = StreamTypeToNameConverter.Convert(streamType);
                lock (_lockObj)
                {
                    // A stream seen for the first time gets a new entry that is marked as
                    // processing. The change notification is raised after the loop, outside the
                    // lock.
                    if (!_streamTypesToActions.TryGetValue(streamType, out var action))
                    {
                        _streamTypesToActions.Add(streamType, new CurrentActionViewModel(streamName, "") { IsProccessing = true });
                        added = true;
                        continue;
                    }

                    action.IsProccessing = true;
                }
            }

            // Only new keys change the list itself. For example, a mask with video and audio where
            // only video was known adds audio, flags video, and raises one notification.
            if (added)
            {
                OnPropertyChanged(nameof(StreamTypesActions));
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Clear()
        {
            lock (_lockObj)
            {
                _streamTypesToActions.Clear();
            }

            OnPropertyChanged(nameof(StreamTypesActions));
        }

        /// <summary>
        /// Success requires every entry to have succeeded, which also holds for an empty dictionary
        /// before any event arrives. Otherwise the video entries decide the result.
        /// </summary>
        public ErrorType GetConnectionStatus()
        {
            if (AreAllStreamsConnected())
            {
                return ErrorType.Success;
            }

            var videoStreamsConnected = AreVideoStreamsConnected();
            if (!videoStreamsConnected.HasValue)
            {
                return ErrorType.Undefined;
            }

            // Example: video succeeded, audio failed, nothing is processing. The all-streams check
            // is false and the video check is true, so the result is Warning.
            if (!videoStreamsConnected.Value)
            {
                return ErrorType.Error;
            }

            return ErrorType.Warning;
        }

        private bool AreAllStreamsConnected()
        {
            lock (_lockObj)
            {
                foreach (var action in _streamTypesToActions.Values)
                {
                    if (!action.IsSuccess)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool? AreVideoStreamsConnected()
        {
            List<KeyValuePair<ChannelStreamTypes, CurrentActionViewModel>> videoActions;
            lock (_lockObj)
            {
                videoActions = _streamTypesToActions
                    .Where(x => (x.Key & (ChannelStreamTypes.VideoStreaming | ChannelStreamTypes.SecondVideoStreaming)) != 0)
                    .ToList();
            }

            // The first video entry met in dictionary order decides: one still processing returns
            // null, and a finished failure returns false. With one video stream processing and
            // another failed, the result therefore depends on which is enumerated first. No video
            // entries, or only successful ones, gives true.
            foreach (var videoAction in videoActions)
            {
                if (videoAction.Value.IsProccessing)
                {
                    return null;
                }

                if (!videoAction.Value.IsSuccess && !videoAction.Value.IsProccessing)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
