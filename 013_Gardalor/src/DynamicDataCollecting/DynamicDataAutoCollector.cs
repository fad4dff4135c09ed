using System;
using System.Collections.Generic;
using System.Threading;

namespace Gardalor.DynamicDataCollecting
{
    /// <summary>Reads the data of each of its sources (e.g. servers) on demand.</summary>
    public interface IDynamicDataReceiver<T>
    {
        List<Guid> Sources { get; }

        /// <summary>The data of the source, or null when it has none now.</summary>
        T ReceiveData(Guid sourceId);
    }

    /// <summary>Holds the last data read of each source and tells when one was read again.</summary>
    public interface IDynamicDataCollector<T> : IDisposable
    {
        event Action<Guid> DataUpdated;

        /// <summary>A copy of the last data of each source that answered.</summary>
        Dictionary<Guid, T> CollectedDataMap();

        /// <summary>Reads every source once now, besides the regular period.</summary>
        System.Threading.Tasks.Task CollectDataAsync();
    }

    /// <summary>
    /// Polls every source of the receiver, one thread a source, each period (ms); after each read of a source
    /// (answer or not) it raises DataUpdated with the source's id. A null answer removes the source's data.
    /// </summary>
    public class DynamicDataAutoCollector<T> : IDynamicDataCollector<T> where T : class
    {
        private readonly IDynamicDataReceiver<T> _receiver;
        private readonly int _periodMs;
        private readonly Dictionary<Guid, T> _data = new Dictionary<Guid, T>();
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private readonly List<Thread> _threads = new List<Thread>();

        public event Action<Guid> DataUpdated;

        public DynamicDataAutoCollector(IDynamicDataReceiver<T> receiver, int periodMs, bool startNow = true)
        {
            if (receiver == null)
                throw new ArgumentNullException("receiver");
            _receiver = receiver;
            _periodMs = periodMs;
            if (startNow)
                Start();
        }

        public void Start()
        {
            lock (_threads)
            {
                if (_threads.Count > 0)
                    return;
                foreach (var sourceId in _receiver.Sources)
                {
                    var thread = new Thread(Poll) { IsBackground = true, Name = "DynamicDataAutoCollector " + sourceId };
                    _threads.Add(thread);
                    thread.Start(sourceId);
                }
            }
        }

        public Dictionary<Guid, T> CollectedDataMap()
        {
            lock (_data)
                return new Dictionary<Guid, T>(_data);
        }

        public System.Threading.Tasks.Task CollectDataAsync()
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                foreach (var sourceId in _receiver.Sources)
                    Collect(sourceId);
            });
        }

        private void Collect(Guid sourceId)
        {
            T data = null;
            try
            {
                data = _receiver.ReceiveData(sourceId);
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, "DynamicDataAutoCollector: source " + sourceId);
            }
            lock (_data)
            {
                if (data == null)
                    _data.Remove(sourceId);
                else
                    _data[sourceId] = data;
            }
            try
            {
                DataUpdated?.Invoke(sourceId);
            }
            catch (Exception exc)
            {
                Logger.LogException(exc, "DynamicDataAutoCollector: DataUpdated");
            }
        }

        private void Poll(object state)
        {
            var sourceId = (Guid)state;
            do
            {
                T data = null;
                try
                {
                    data = _receiver.ReceiveData(sourceId);
                }
                catch (Exception exc)
                {
                    Logger.LogException(exc, "DynamicDataAutoCollector: source " + sourceId);
                }
                lock (_data)
                {
                    if (data == null)
                        _data.Remove(sourceId);
                    else
                        _data[sourceId] = data;
                }
                if (_stop.WaitOne(0))
                    return;
                try
                {
                    DataUpdated?.Invoke(sourceId);
                }
                catch (Exception exc)
                {
                    Logger.LogException(exc, "DynamicDataAutoCollector: DataUpdated");
                }
            }
            while (!_stop.WaitOne(_periodMs));
        }

        public void Dispose()
        {
            _stop.Set();
        }
    }
}
