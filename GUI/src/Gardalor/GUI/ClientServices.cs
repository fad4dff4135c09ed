using System;
using System.Collections.Generic;
using System.IO;

namespace Gardalor.GUI
{
    /// <summary>The folder where a client program keeps its settings (login history, IPC exchange files).</summary>
    public interface IClientConfigRootPathProvider
    {
        string ConfigPaths { get; }
    }

    /// <summary>CallevelGorizontConfig/Client under the user's application data.</summary>
    public class ClientConfigRootPathProvider : IClientConfigRootPathProvider
    {
        public string ConfigPaths
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CallevelGorizontConfig", "Client");
            }
        }
    }

    /// <summary>Tells the viewers which channels are shown on the output monitors of the workplace.</summary>
    public interface IOutputMonitorsInformService
    {
        /// <summary>Whether the channel is shown on an output monitor.</summary>
        bool IsShownOnOutputMonitor(Guid channelId);

        void SetShownOnOutputMonitor(Guid channelId, bool shown);

        event Action<Guid> OutputMonitorsChanged;
    }

    public class OutputMonitorsInformService : IOutputMonitorsInformService
    {
        private readonly HashSet<Guid> _shown = new HashSet<Guid>();

        public event Action<Guid> OutputMonitorsChanged;

        public bool IsShownOnOutputMonitor(Guid channelId)
        {
            lock (_shown)
                return _shown.Contains(channelId);
        }

        public void SetShownOnOutputMonitor(Guid channelId, bool shown)
        {
            bool changed;
            lock (_shown)
                changed = shown ? _shown.Add(channelId) : _shown.Remove(channelId);
            if (changed)
                OutputMonitorsChanged?.Invoke(channelId);
        }
    }

    /// <summary>The sound that the viewers play when a rule of a channel fires (on by default for each channel).</summary>
    public interface IRulesSoundNotifier
    {
        bool IsSoundEnabled(Guid channelId);

        void SetSoundEnabled(Guid channelId, bool enabled);
    }

    public class RulesSoundNotifier : IRulesSoundNotifier
    {
        private readonly HashSet<Guid> _muted = new HashSet<Guid>();

        public bool IsSoundEnabled(Guid channelId)
        {
            lock (_muted)
                return !_muted.Contains(channelId);
        }

        public void SetSoundEnabled(Guid channelId, bool enabled)
        {
            lock (_muted)
            {
                if (enabled)
                    _muted.Remove(channelId);
                else
                    _muted.Add(channelId);
            }
        }
    }
}
