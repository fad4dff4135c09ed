/*
 * Keeps a rolling text log built from raw events and publishes the whole log as one string after
 * every change. ProcessEvent turns an event into a record, skips empty results, appends it, and
 * then the list is trimmed and rebuilt into text. Clear empties the list and publishes an empty
 * log.
 */
namespace Configurator.Diagnostic.LogVisualizer.Model
{
    using Gardalor.Configurator;
    using Gardalor.RealTimeFrameProviding;
    using System;
    using System.Collections.Generic;
    using System.Text;

    internal class AdvancedLogVisualizerModel
    {
        private const int MaxLinesInConnectionLog = 100;
        private readonly List<string> _logsList = new List<string>();
        public event Action<string> LogRecordChanged;

        private void AddLogRecord(string logRecord)
        {
            _logsList.Add(logRecord);
            OnLogRecordChanged();
        }

        private void OnLogRecordChanged()
        {
            // Only one record is dropped per change, which is enough because records arrive one at
            // a time: adding the 101st removes the oldest and leaves 100.
            if (_logsList.Count > MaxLinesInConnectionLog)
            {
                _logsList.RemoveAt(0);
            }

            var log = new StringBuilder();
            foreach (var logRecord in _logsList)
            {
                log.AppendLine(logRecord);
            }

            LogRecordChanged?.Invoke(log.ToString());
        }

        public void ProcessEvent(RawEvent rawEvent)
        {
            var logRecord = RawEventLogHelper.ConstructLogRecord(rawEvent);
            if (!string.IsNullOrEmpty(logRecord))
            {
                AddLogRecord(logRecord);
            }
        }

        public void Clear()
        {
            _logsList.Clear();
            OnLogRecordChanged();
        }
    }
}
