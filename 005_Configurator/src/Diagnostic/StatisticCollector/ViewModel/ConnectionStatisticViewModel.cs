/*
 * Counts video connection attempts and lost-packet events seen in the raw event stream, for
 * display. ProcessEvent increments the Value of one of two named statistic entries, and those
 * entries raise their own change notifications to the view. Clear resets both counts to zero. The
 * property setters here notify only when a whole entry object is replaced.
 */
namespace Configurator.Diagnostic.StatisticCollector.ViewModel
{
    using Gardalor.IpDevices;
    using Gardalor.RealTimeFrameProviding;
    using Annotations;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Strings = Localization.Strings.Configurator.CamDiagnostic;

    internal class ConnectionStatisticViewModel : INotifyPropertyChanged
    {
        private StatisticMessageViewModel _connectionAttemptTrying = new StatisticMessageViewModel
        {
            Name = Strings.ConnectionAttemptTryingName
        };

        private StatisticMessageViewModel _packetLostCount = new StatisticMessageViewModel
        {
            Name = Strings.PacketLostCountName,
            Tip = Strings.PacketLostCountTip
        };

        public event PropertyChangedEventHandler PropertyChanged;

        public StatisticMessageViewModel ConnectionAttemptTrying
        {
            get => _connectionAttemptTrying;
            set
            {
                // StatisticMessageViewModel does not override Equals, so this is a reference
                // check: assigning the same instance raises nothing.
                if (Equals(value, _connectionAttemptTrying))
                {
                    return;
                }

                _connectionAttemptTrying = value;
                OnPropertyChanged();
            }
        }

        public StatisticMessageViewModel PacketLostCount
        {
            get => _packetLostCount;
            set
            {
                if (Equals(value, _packetLostCount))
                {
                    return;
                }

                _packetLostCount = value;
                OnPropertyChanged();
            }
        }

        public void ProcessEvent(RawEvent rawEvent)
        {
            if (rawEvent is DeviceConnectionAttemptEvent connectionAttempt)
            {
                // Only attempts whose mask includes the video streaming bit are counted, once per
                // event however many types the mask holds. An attempt whose mask lacks that bit is
                // ignored.
                if ((connectionAttempt.StreamTypesMask & ChannelStreamTypes.VideoStreaming) != 0)
                {
                    OnConnectionAttempt();
                }
            }

            if (rawEvent is PacketLostDeviceEvent)
            {
                OnPacketLost();
            }
        }

        private void OnPacketLost()
        {
            // The entry raises the change notification for Value itself, not this view model. The
            // count is a double and grows by 1.0 per event.
            PacketLostCount.Value++;
        }

        private void OnConnectionAttempt()
        {
            ConnectionAttemptTrying.Value++;
        }

        public void Clear()
        {
            PacketLostCount.Value = 0;
            ConnectionAttemptTrying.Value = 0;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
