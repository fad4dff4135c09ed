using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// Keeps the set of channels that run a face analyst on this server. Each channel's module number
/// is its place in that set (in the order the channels started; two analysts of one channel share it); every notifier hears its own
/// number again whenever the set changes.
/// </summary>
internal class ChannelNotifier : IDisposable
{
    private static readonly List<ChannelNotifier> Channels = new List<ChannelNotifier>();

    private readonly Guid _channelId;

    public event Action<int> OnSelectedChannelsSetChanged;

    public ChannelNotifier(Guid channelId)
    {
        _channelId = channelId;
    }

    public Task Initialize()
    {
        Change(() => Channels.Add(this));
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        Change(() => Channels.Remove(this));
    }

    private static void Change(Action change)
    {
        ChannelNotifier[] channels;
        lock (Channels)
        {
            change();
            channels = Channels.ToArray();
        }

        var channelIds = channels.Select(c => c._channelId).Distinct().ToList();
        foreach (var channel in channels)
        {
            channel.OnSelectedChannelsSetChanged?.Invoke(channelIds.IndexOf(channel._channelId));
        }
    }
}
