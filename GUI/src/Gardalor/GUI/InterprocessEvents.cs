using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace Gardalor.GUI
{
    /// <summary>The folder where the client programs keep their interprocess exchange files.</summary>
    public class IpcExchangePathProvider
    {
        private readonly string _rootPath;

        public IpcExchangePathProvider(string rootPath)
        {
            _rootPath = rootPath;
        }

        /// <summary>The full path of an exchange file (its folder made when missing).</summary>
        public string GetExchangeFilePath(string fileName)
        {
            Directory.CreateDirectory(_rootPath);
            return Path.Combine(_rootPath, fileName);
        }
    }

    /// <summary>An event that one client program sends another through an exchange file.</summary>
    [Serializable]
    public abstract class InterprocessEventBase
    {
    }

    /// <summary>Asks the client (or the standalone) to start the client, after the configurator applied a config.</summary>
    [Serializable]
    public class StartClientStandaloneNotify : InterprocessEventBase
    {
    }

    /// <summary>
    /// Events between the client programs of one machine: the sender appends each event (length, then the serialized
    /// event) to the exchange file; the listener reads the file every half second, empties it and raises EventReceived.
    /// </summary>
    public class InterproccessEventsExchange
    {
        private const int PollPeriodMs = 500;
        private readonly string _filePath;
        private Timer _timer;

        public InterproccessEventsExchange(IpcExchangePathProvider pathProvider, string fileName)
        {
            _filePath = pathProvider.GetExchangeFilePath(fileName);
        }

        /// <summary>An exchange file in the client's config folder.</summary>
        public InterproccessEventsExchange(string fileName)
            : this(new IpcExchangePathProvider(new ClientConfigRootPathProvider().ConfigPaths), fileName)
        {
        }

        public EventHandler<EventArg<InterprocessEventBase>> EventReceived { get; set; }

        public void SendEvent(InterprocessEventBase interprocessEvent)
        {
            using (var buffer = new MemoryStream())
            {
                new BinaryFormatter().Serialize(buffer, interprocessEvent);
                using (var file = OpenExclusive())
                {
                    file.Seek(0, SeekOrigin.End);
                    var writer = new BinaryWriter(file);
                    writer.Write((int)buffer.Length);
                    writer.Write(buffer.ToArray());
                    writer.Flush();
                }
            }
        }

        /// <summary>Starts reading the events; the events already in the file are taken when processPending, else dropped.</summary>
        public void StartListen(bool processPending)
        {
            if (!processPending)
                ReadEvents();
            _timer = new Timer(_ => RaiseEvents(), null, PollPeriodMs, PollPeriodMs);
        }

        public void StopListen()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void RaiseEvents()
        {
            try
            {
                foreach (var interprocessEvent in ReadEvents())
                    EventReceived?.Invoke(this, new EventArg<InterprocessEventBase>(interprocessEvent));
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Reading the interprocess events of " + _filePath);
            }
        }

        private List<InterprocessEventBase> ReadEvents()
        {
            var events = new List<InterprocessEventBase>();
            using (var file = OpenExclusive())
            {
                var reader = new BinaryReader(file);
                while (file.Length - file.Position >= sizeof(int))
                {
                    var bytes = reader.ReadBytes(reader.ReadInt32());
                    using (var buffer = new MemoryStream(bytes))
                        events.Add((InterprocessEventBase)new BinaryFormatter().Deserialize(buffer));
                }
                file.SetLength(0);
            }
            return events;
        }

        private FileStream OpenExclusive()
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(_filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 20)
                {
                    Thread.Sleep(50);
                }
            }
        }
    }
}
