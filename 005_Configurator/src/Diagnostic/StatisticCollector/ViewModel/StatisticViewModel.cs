/*
 * Composes the ping and connection statistic view models and forwards calls to them. Raw events go
 * only to the connection part, because the ping figures arrive through the NetworkDiagnosticTool
 * event instead. Clear resets both parts, and Dispose clears them and then detaches the ping part
 * from the tool. UsePing passes straight through to the ping view model, so that object raises its
 * change notification, not this one.
 */
namespace Configurator.Diagnostic.StatisticCollector.ViewModel
{
    using Gardalor.RealTimeFrameProviding;
    using Annotations;
    using Model;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    internal class StatisticViewModel : IDisposable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public PingStatisticViewModel PingStatisticViewModel { get; }

        public ConnectionStatisticViewModel ConnectionStatisticViewModel { get; } = new ConnectionStatisticViewModel();

        public bool UsePing
        {
            get => PingStatisticViewModel.UsePing;
            set => PingStatisticViewModel.UsePing = value;
        }

        public StatisticViewModel(NetworkDiagnosticTool networkDiagnosticTool)
        {
            PingStatisticViewModel = new PingStatisticViewModel(networkDiagnosticTool);
        }

        public void Clear()
        {
            ConnectionStatisticViewModel.Clear();
            PingStatisticViewModel.Clear();
        }

        public void ProcessEvent(RawEvent rawEvent)
        {
            ConnectionStatisticViewModel.ProcessEvent(rawEvent);
        }

        public void Dispose()
        {
            Clear();
            PingStatisticViewModel.Dispose();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
