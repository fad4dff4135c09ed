/*
 * Shows ICMP ping results pushed by a NetworkDiagnosticTool: average and maximum reply time and
 * lost-packet percentage, each held in a named statistic entry. The constructor subscribes to
 * StatisticUpdated, and each update copies the three figures into the entries. Dispose resets the
 * entries and unsubscribes, and it must be called to detach this object from a tool that outlives
 * it. UsePing is a plain flag stored here and raised as a change; nothing in this class reads it.
 */
namespace Configurator.Diagnostic.StatisticCollector.ViewModel
{
    using Annotations;
    using Model;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Strings = Localization.Strings.Configurator.CamDiagnostic;

    internal class PingStatisticViewModel : IDisposable, INotifyPropertyChanged
    {
        private StatisticMessageViewModel _icmpAvgReplyTime = new StatisticMessageViewModel
        {
            Name = Strings.IcmpAvgReplyTimeName,
            Tip = Strings.IcmpAvgReplyTimeTip
        };

        private StatisticMessageViewModel _icmpMaxReplyTime = new StatisticMessageViewModel
        {
            Name = Strings.IcmpMaxReplyTimeName,
            Tip = Strings.IcmpMaxReplyTimeTip
        };

        private StatisticMessageViewModel _icmpPacketLostPercentage = new StatisticMessageViewModel
        {
            Name = Strings.IcmpPacketLostPercentageName,
            Tip = Strings.IcmpPacketLostPercentageTip
        };

        private bool _usePing;
        private readonly NetworkDiagnosticTool _networkDiagnosticTool;

        public event PropertyChangedEventHandler PropertyChanged;

        public StatisticMessageViewModel IcmpAvgReplyTime
        {
            get => _icmpAvgReplyTime;
            set
            {
                if (Equals(value, _icmpAvgReplyTime))
                {
                    return;
                }

                _icmpAvgReplyTime = value;
                OnPropertyChanged();
            }
        }

        public StatisticMessageViewModel IcmpMaxReplyTime
        {
            get => _icmpMaxReplyTime;
            set
            {
                if (Equals(value, _icmpMaxReplyTime))
                {
                    return;
                }

                _icmpMaxReplyTime = value;
                OnPropertyChanged();
            }
        }

        public StatisticMessageViewModel IcmpPacketLostPercentage
        {
            get => _icmpPacketLostPercentage;
            set
            {
                if (Equals(value, _icmpPacketLostPercentage))
                {
                    return;
                }

                _icmpPacketLostPercentage = value;
                OnPropertyChanged();
            }
        }

        public bool UsePing
        {
            get => _usePing;
            set
            {
                if (value == _usePing)
                {
                    return;
                }

                _usePing = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Subscribing here makes the handler live as soon as the object exists. The tool's event
        /// keeps a reference to this object until Dispose removes it.
        /// </summary>
        public PingStatisticViewModel(NetworkDiagnosticTool networkDiagnosticTool)
        {
            _networkDiagnosticTool = networkDiagnosticTool;
            _networkDiagnosticTool.StatisticUpdated += OnStatisticUpdated;
        }

        /// <summary>
        /// Each assignment notifies even when the value is already zero, because the entry's Value
        /// setter has no equality check.
        /// </summary>
        public void Clear()
        {
            IcmpAvgReplyTime.Value = 0;
            IcmpMaxReplyTime.Value = 0;
            IcmpPacketLostPercentage.Value = 0;
        }

        /// <summary>
        /// Runs on whatever thread raises StatisticUpdated. The values are copied unchanged, and
        /// MaxTripTime widens from long to double.
        /// </summary>
        private void OnStatisticUpdated(object sender, PingStatisticEventArgs eventArgs)
        {
            IcmpAvgReplyTime.Value = eventArgs.AvgTripTime;
            IcmpMaxReplyTime.Value = eventArgs.MaxTripTime;
            IcmpPacketLostPercentage.Value = eventArgs.LostPacketPercentage;
        }

        public void Dispose()
        {
            // Clearing comes before unsubscribing, so the entries show zero after disposal.
            Clear();
            _networkDiagnosticTool.StatisticUpdated -= OnStatisticUpdated;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
