using System;
using GardalorServer;

/// <summary>
/// The channel analysers under the names the channels and the server host call them by (ChannelAnalysersController):
/// each maps onto the manager's own member of that job.
/// </summary>
partial class ChannelAnalyserManager : Gardalor.ClientServer.IChannelAnalyserProvider
{
    private bool _isSystemStarted;

    bool ChannelAlias.HasChannel(Guid channelId) => HasChannelAnalyser(channelId);

    Gardalor.ClientServer.IChannelPluginCommandTarget Gardalor.ClientServer.IChannelAnalyserProvider.GetChannelAnalyzer(Guid channelId) => FindAnalyser(channelId, true, true, true);

    bool ChannelAnalysersController.IsReservedChannel(Guid channelId) => HasReservedAnalyser(channelId);

    ChannelAnalyser2 ChannelAnalysersController.GetReservedChannelAnalyser(Guid channelId) => GetReservedAnalyser(channelId);

    ChannelAnalyser2 ChannelAnalysersController.GetReplicatedChannelAnalyser(Guid channelId) => GetReplicationAnalyser(channelId);

    ChannelAnalyser2 ChannelAnalysersController.GetDefaultChannel(Guid channelId) => GetChannelAnalyser(channelId);

    ChannelAnalyser2 ChannelAnalysersController.GetReservedChannel(Guid channelId) => GetReservedAnalyser(channelId);

    ChannelAnalyser2 ChannelAnalysersController.GetReplicationChannel(Guid channelId) => GetReplicationAnalyser(channelId);

    void ChannelAnalysersController.RemoveDefaultChannel(Guid channelId) => RemoveChannelAnalyser(channelId);

    void ChannelAnalysersController.RemoveReservedChannel(Guid channelId) => RemoveReservedAnalyser(channelId);

    void ChannelAnalysersController.RemoveReplicationChannel(Guid channelId) => RemoveReplicationAnalyser(channelId);

    void ChannelAnalysersController.RemoveStreamerCore(Guid channelId) => RemoveChannelAnalyser(channelId);

    object ChannelAnalysersController.GetLocker() => _syncRoot;

    object ChannelAnalysersController.GetItems() => GetAllAnalysers();

    /// <summary>Whether the server has finished its start (the analysers' events are distributed from then on).</summary>
    public bool IsSystemStarted => _isSystemStarted;

    void ChannelAnalysersController.SetSystemStarted(bool started) => _isSystemStarted = started;

    void ChannelAnalysersController.BeginStop() => StopAllAnalysers();

    void ChannelAnalysersController.StopProcessing() => SetEnabled(false);

    void ChannelAnalysersController.WaitForStop(int timeoutMs) => StopAllWithinTimeout(timeoutMs);

    void ChannelAnalysersController.ClearChannels()
    {
        ClearChannelAnalysers();
        ClearReservedAnalysers();
        ClearReplicationAnalysers();
    }

    /// <summary>Forgets the analysers' factory, so that the next archive start initializes it anew.</summary>
    void ChannelAnalysersController.Reset()
    {
        lock (_syncRoot)
        {
            _analysersFactory = null;
            _isFactoryInitialized = false;
        }
    }
}
