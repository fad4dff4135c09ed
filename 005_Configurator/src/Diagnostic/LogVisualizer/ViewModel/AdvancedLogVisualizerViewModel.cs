/*
 * Wraps an AdvancedLogVisualizerModel for binding. Raw events and Clear requests are passed
 * straight to the model, and the model hands back its text through LogRecordChanged. That text is
 * copied into LogRecords so bindings are notified. The subscription made in the constructor is
 * removed in Dispose.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Gardalor.RealTimeFrameProviding;
using Configurator.Annotations;
using Configurator.Diagnostic.LogVisualizer.Model;

namespace Configurator.Diagnostic.LogVisualizer.ViewModel
{
    internal class AdvancedLogVisualizerViewModel : IDisposable, INotifyPropertyChanged
    {
        #region Private fields

        /// <summary>
        /// Holds the text last supplied by the model; it is replaced as a whole on each change, not
        /// appended to here.
        /// </summary>
        private string _logRecords;
        private bool _isVisible;
        private readonly AdvancedLogVisualizerModel _advancedLogVisualizerModel;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public string LogRecords
        {
            get { return _logRecords; }
            set
            {
                // Equal text raises no PropertyChanged, so a model update that produces identical
                // text does not refresh the view.
                if (value == _logRecords)
                {
                    return;
                }
                _logRecords = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value == _isVisible)
                {
                    return;
                }
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        public AdvancedLogVisualizerViewModel()
        {
            _advancedLogVisualizerModel = new AdvancedLogVisualizerModel();
            _advancedLogVisualizerModel.LogRecordChanged += OnLogRecordsChanged;
        }

        private void OnLogRecordsChanged(string logRecords)
        {
            LogRecords = logRecords;
        }

        public void ProcessEvent(RawEvent rawEvent)
        {
            _advancedLogVisualizerModel.ProcessEvent(rawEvent);
        }

        public void Clear()
        {
            _advancedLogVisualizerModel.Clear();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Detaching the handler drops the model's event reference to this view model, so later
        /// model events no longer update LogRecords.
        /// </summary>
        public void Dispose()
        {
            _advancedLogVisualizerModel.LogRecordChanged -= OnLogRecordsChanged;
        }
    }
}
