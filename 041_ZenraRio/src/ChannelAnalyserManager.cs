/*
 * Keeps three registries of channel analysers keyed by channel id: ordinary channels, reserved
 * channels and replication channels. One lock object guards all of them. The constructor builds
 * the config readers and the preview image builder, and InitializeAnalysersFabric must succeed
 * before CreateAndAddChannelAnalyser can work. That method asks the factory for an analyser, gives
 * it the manager-wide enabled flag and files it in the registry chosen by the channel type.
 * Lookup, stop, remove and clear calls act either on one registry or on the combined list from
 * CollectAllAnalysers, and removal waits up to a minute before force-stopping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ConfigProviding;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Services;
using GardalorServer;

partial class ChannelAnalyserManager : ChannelAlias, IService, ChannelAnalysersController
{
	/// <summary>
	/// Starts true, so analysers created before any SetEnabled call start enabled.
	/// </summary>
	bool _isEnabled = true;

	public bool IsEnabled
	{
		get { return _isEnabled; }
		// The setter is private, so from outside the flag changes only through SetEnabled, which
		// also pushes the value to every registered analyser.
		private set { _isEnabled = value; }
	}

	/// <summary>
	/// Set only after the factory is built, so if an argument check throws, the flag stays false
	/// and a later call can try again.
	/// </summary>
	bool _isFactoryInitialized;

	/// <summary>
	/// This single lock covers all three dictionaries, so a read spanning several registries, as in
	/// CollectAllAnalysers, sees one consistent state.
	/// </summary>
	readonly object _syncRoot = new object();

	readonly Dictionary<Guid, ChannelAnalyser2> _channelAnalysers;

	readonly Dictionary<Guid, ChannelAnalyser2> _reservedAnalysers;

	readonly Dictionary<Guid, ChannelAnalyser2> _replicationAnalysers;

	/// <summary>
	/// Stored as given without a null check and handed to the factory in InitializeAnalysersFabric.
	/// </summary>
	readonly ServerStatesManager reservedChannelsHandle;
	readonly IMultiServerConfigReader _multiServerConfigReader;
	readonly IChannelsConfigReader _channelsConfigReader;

	readonly PreviewImageBuilder _previewImageBuilder;

	ChannelAnalyserFactory _analysersFactory;

	public ChannelAnalyserManager(ICommonConfigReader commonConfigReader,
	                                      IArchiveEventsReader archiveEventsReader,
	                                      ServerStatesManager serverStatesManager)
	{
    	// Only the two readers are checked here; serverStatesManager is accepted even when null.
    	if (commonConfigReader == null)
    	{
    		throw new ArgumentNullException("commonConfigReader");
    	}
    	if (archiveEventsReader == null)
    	{
    		throw new ArgumentNullException("image creator or resizer");
    	}

	    reservedChannelsHandle = serverStatesManager;

		_channelAnalysers = new Dictionary<Guid, ChannelAnalyser2>();
		_reservedAnalysers = new Dictionary<Guid, ChannelAnalyser2>();
		_replicationAnalysers = new Dictionary<Guid, ChannelAnalyser2>();

		_channelsConfigReader = new ChannelsConfigReader(commonConfigReader);
		_multiServerConfigReader = new MultiServerConfigReader(commonConfigReader);

		var imageResizer = new ImageResizer();
		var imageCreator = new ImageCreator();

		_previewImageBuilder = new PreviewImageBuilder(commonConfigReader, archiveEventsReader, imageResizer, imageCreator);
	}

	public void InitializeAnalysersFabric(ArchiveWriter archiveWriter, ArchiveSynchronizer archiveSynchronizing, IReplicationArchiveProvider replicationArchiveProvider)
	{
		// A second call only logs and returns, so the first factory and its archive objects stay
		// in use.
		if (_isFactoryInitialized)
		{
			ErrorLog.Write("Analysers fabric is already initialized!");
			return;
		}
		if (archiveWriter == null)
		{
			throw new ArgumentNullException("archiveWriter");
		}
		if (archiveSynchronizing == null)
		{
			throw new ArgumentNullException("archiveSynchronizing");
		}
		if (replicationArchiveProvider == null)
		{
			throw new ArgumentNullException("replicationArchiveProvider");
		}
		// The factory combines the config readers, states manager and preview builder made in the
		// constructor with the three archive objects passed here.
		_analysersFactory = new ChannelAnalyserFactory(_channelsConfigReader, reservedChannelsHandle, _multiServerConfigReader, archiveWriter, archiveSynchronizing, replicationArchiveProvider, _previewImageBuilder);
		_isFactoryInitialized = true;
	}
	public ChannelAnalyser2 CreateAndAddChannelAnalyser(Guid channelId, ServerEventReceiver serverEventReceiver, ChannelInServerType channelType)
	{
		// The config lookup runs before the factory check, so an unknown id reports an invalid
		// channel even when the factory is not yet initialized.
		var config = _channelsConfigReader.FindChannelConfig(channelId);
		if (config == null)
		{
			throw new GardalorException(string.Format("Invalid channel id {0}", channelId));
		}

		var analyserConfig = config.ChDef;

		if (_analysersFactory == null)
		{
			throw new GardalorException("Analysers fabric has not been initialized yet");
		}
		// The analyser is created outside the lock and given the current IsEnabled, so it starts in
		// the manager-wide enabled state. A SetEnabled call that runs between this call and the
		// insert below is not applied to it.
		var analyser = _analysersFactory.CreateChannelAnalyser(analyserConfig, serverEventReceiver, channelType, isReleasingFramesAfterAnalyse: false);
		analyser.Settings.IsEnabled = IsEnabled;

		// The registry key is analyserConfig.Id taken from the config, not the channelId argument.
		if (channelType == ChannelInServerType.Replication)
		{
			lock (_syncRoot)
			{
				// If a different analyser is already stored under the id, it is logged and
				// disposed without waiting, and the new one replaces it.
				if (_replicationAnalysers.ContainsKey(analyserConfig.Id) && _replicationAnalysers[analyserConfig.Id] != analyser)
				{
					ErrorLog.Write("ChannelId of channel analyser must be unique");
					_replicationAnalysers[analyserConfig.Id].Dispose();
				}
				_replicationAnalysers[analyserConfig.Id] = analyser;
			}
		}
		else if (channelType == ChannelInServerType.Reserved)
		{
			lock (_syncRoot)
			{
				if (_reservedAnalysers.ContainsKey(analyserConfig.Id) && _reservedAnalysers[analyserConfig.Id] != analyser)
				{
					ErrorLog.Write("ChannelId of channel analyser must be unique");
					_reservedAnalysers[analyserConfig.Id].Dispose();
				}
				_reservedAnalysers[analyserConfig.Id] = analyser;
			}
		}
		else
		{
			lock (_syncRoot)
			{
				if (_channelAnalysers.ContainsKey(analyserConfig.Id) && _channelAnalysers[analyserConfig.Id] != analyser)
				{
					ErrorLog.Write("ChannelId of channel analyser must be unique");
					_channelAnalysers[analyserConfig.Id].Dispose();
				}
				_channelAnalysers[analyserConfig.Id] = analyser;
			}
		}

		return analyser;
	}
	/// <summary>
	/// Returns a snapshot list in the order channels, reserved, replication; later adds or removals
	/// do not show in it, though the analyser objects are shared.
	/// </summary>
	public IReadOnlyCollection<ChannelAnalyser2> GetAllAnalysers()
	{
		lock (_syncRoot)
		{
			return new ReadOnlyCollection<ChannelAnalyser2>(CollectAllAnalysers());
		}
	}
	public IReadOnlyCollection<ChannelAnalyser2> GetChannelAnalysers()
	{
		lock (_syncRoot)
		{
			return new ReadOnlyCollection<ChannelAnalyser2>(new List<ChannelAnalyser2>(_channelAnalysers.Values));
		}
	}
	public IReadOnlyCollection<ChannelAnalyser2> GetReplicationAnalysers()
	{
		lock (_syncRoot)
		{
			return new ReadOnlyCollection<ChannelAnalyser2>(new List<ChannelAnalyser2>(_replicationAnalysers.Values));
		}
	}
	public IReadOnlyCollection<ChannelAnalyser2> GetReservedAnalysers()
	{
		lock (_syncRoot)
		{
			return new ReadOnlyCollection<ChannelAnalyser2>(new List<ChannelAnalyser2>(_reservedAnalysers.Values));
		}
	}
	/// <summary>
	/// Checks only the ordinary channel registry; the reserved and replication ones have their own
	/// methods.
	/// </summary>
	public bool HasChannelAnalyser(Guid channelId)
	{
		lock (_syncRoot)
		{
			return _channelAnalysers.ContainsKey(channelId);
		}
	}
	public bool HasReplicationAnalyser(Guid channelId)
	{
		lock (_syncRoot)
		{
			return _replicationAnalysers.ContainsKey(channelId);
		}
	}
	public bool HasReservedAnalyser(Guid channelId)
	{
		lock (_syncRoot)
		{
			return _reservedAnalysers.ContainsKey(channelId);
		}
	}
	/// <summary>
	/// Throws GardalorException for an unknown id instead of returning null. FindAnalyser is the
	/// non-throwing lookup.
	/// </summary>
	public ChannelAnalyser2 GetChannelAnalyser(Guid channelId)
	{
		lock (_syncRoot)
		{
			if (!_channelAnalysers.ContainsKey(channelId))
			{
				throw new GardalorException(string.Format("There is no channel in server with id: {0}", channelId));
			}
			return _channelAnalysers[channelId];
		}
	}
	public ChannelAnalyser2 GetReplicationAnalyser(Guid channelId)
	{
		lock (_syncRoot)
		{
			if (!_replicationAnalysers.ContainsKey(channelId))
			{
				throw new GardalorException(string.Format("There is no channel in server with id: {0}", channelId));
			}
			return _replicationAnalysers[channelId];
		}
	}
	public ChannelAnalyser2 GetReservedAnalyser(Guid channelId)
	{
		lock (_syncRoot)
		{
			if (!_reservedAnalysers.ContainsKey(channelId))
			{
				throw new GardalorException(string.Format("There is no channel in server with id: {0}", channelId));
			}
			return _reservedAnalysers[channelId];
		}
	}
	/// <summary>
	/// Registries are searched in a fixed order no matter how the flags are listed: channels, then
	/// replication, then reserved. For example, with searchReplication and searchReserved both true
	/// and the id in both, the replication analyser is returned. With every flag false the result
	/// is null.
	/// </summary>
	public ChannelAnalyser2 FindAnalyser(Guid channelId, bool searchChannels = true, bool searchReserved = false, bool searchReplication = false)
	{
		lock (_syncRoot)
		{
			ChannelAnalyser2 found = null;
			if (searchChannels)
			{
				found = _channelAnalysers.Where(pair => pair.Key == channelId).Select(pair => pair.Value).FirstOrDefault();
			}
			if (found != null)
			{
				return found;
			}
			if (searchReplication)
			{
				found = _replicationAnalysers.Where(pair => pair.Key == channelId).Select(pair => pair.Value).FirstOrDefault();
			}
			if (found != null)
			{
				return found;
			}
			if (searchReserved)
			{
				found = _reservedAnalysers.Where(pair => pair.Key == channelId).Select(pair => pair.Value).FirstOrDefault();
			}
			return found;
		}
	}

	/// <summary>
	/// This interface lookup searches the channel registry and then the reserved one, never the
	/// replication registry.
	/// </summary>
	ChannelAnalyserReference ChannelAlias.FindAnalyser(Guid channelId)
	{
		return FindAnalyser(channelId, true, true, false);
	}

	public void SetEnabled(bool enabled)
	{
		// The flag is written before taking the lock, so an analyser created after this line
		// starts with the new value.
		IsEnabled = enabled;
		lock (_syncRoot)
		{
			foreach (var analyser in CollectAllAnalysers())
			{
				analyser.Settings.IsEnabled = enabled;
			}
		}
	}
	public void StopAllAnalysers()
	{
		lock (_syncRoot)
		{
			foreach (var analyser in CollectAllAnalysers())
			{
				// Shutdown is called under the lock for each analyser, but the entries stay
				// registered; only Remove, Clear or replacement takes them out.
				analyser.Shutdown();
			}
		}
	}
	public void StopChannelAnalysers()
	{
		lock (_syncRoot)
		{
			foreach (var analyser in _channelAnalysers.Values)
			{
				analyser.Shutdown();
			}
		}
	}
	public void StopReservedAnalysers()
	{
		lock (_syncRoot)
		{
			foreach (var analyser in _reservedAnalysers.Values)
			{
				analyser.Shutdown();
			}
		}
	}
	public void StopReplicationAnalysers()
	{
		lock (_syncRoot)
		{
			foreach (var analyser in _replicationAnalysers.Values)
			{
				analyser.Shutdown();
			}
		}
	}
	public void RemoveChannelAnalyser(Guid channelId)
	{
		lock (_syncRoot)
		{
			if (!_channelAnalysers.ContainsKey(channelId))
			{
				throw new GardalorException(string.Format("There is no channel in the channels list with id: {0}", channelId));
			}
			// The wait runs while the lock is held, so every other call on the manager can block
			// for up to 60 seconds here.
			WaitOrForceStop(_channelAnalysers[channelId]);
			_channelAnalysers.Remove(channelId);
		}
	}
	public void RemoveReservedAnalyser(Guid channelId)
	{
		lock (_syncRoot)
		{
			if (!_reservedAnalysers.ContainsKey(channelId))
			{
				throw new GardalorException(string.Format("There is no channel in the channels list with id: {0}", channelId));
			}
			WaitOrForceStop(_reservedAnalysers[channelId]);
			_reservedAnalysers.Remove(channelId);
		}
	}
	public void RemoveReplicationAnalyser(Guid channelId)
	{
		lock (_syncRoot)
		{
			if (!_replicationAnalysers.ContainsKey(channelId))
			{
				throw new GardalorException(string.Format("There is no channel in the channels list with id: {0}", channelId));
			}

			WaitOrForceStop(_replicationAnalysers[channelId]);
			_replicationAnalysers.Remove(channelId);
		}
	}
	public void ClearChannelAnalysers()
	{
		lock (_syncRoot)
		{
			foreach (var analyser in _channelAnalysers.Values)
			{
				WaitOrForceStop(analyser);
			}
			// The registry is emptied only after every analyser has been waited for or
			// force-stopped.
			_channelAnalysers.Clear();
		}
	}
	public void ClearReservedAnalysers()
	{
		lock (_syncRoot)
		{
			foreach (var analyser in _reservedAnalysers.Values)
			{
				WaitOrForceStop(analyser);
			}
			_reservedAnalysers.Clear();
		}
	}
	public void ClearReplicationAnalysers()
	{
		lock (_syncRoot)
		{
			foreach (var analyser in _replicationAnalysers.Values)
			{
				WaitOrForceStop(analyser);
			}
			_replicationAnalysers.Clear();
		}
	}
	public void StopAllWithinTimeout(int numberOfDeadFrames)
	{
		// The argument is added to TickCount as milliseconds to form one deadline shared by all
		// analysers.
		var numberOfDeadFramesMs = Environment.TickCount + numberOfDeadFrames;

		lock (_syncRoot)
		{
			foreach (var analyser in CollectAllAnalysers())
			{
				// Each analyser gets only the time left. For example, with 5000 ms, if the first
				// wait takes 3000 ms the next gets about 2000 ms. Once the time is used up, the
				// remaining analysers are skipped, and none are force-stopped.
				var delta = numberOfDeadFramesMs - Environment.TickCount;
				if (delta > 0)
				{
					analyser.Wait(delta);
				}
			}
		}
	}
	public void DisposeReplicationAnalyser(Guid channelId)
	{
		lock (_syncRoot)
		{
			if (!_replicationAnalysers.ContainsKey(channelId))
			{
				throw new GardalorException(string.Format("There is no channel in the channels list with id: {0}", channelId));
			}

			// Release is called, but the entry stays in the replication registry;
			// RemoveReplicationAnalyser or ClearReplicationAnalysers must remove it.
			_replicationAnalysers[channelId].Release();
		}
	}
	/// <summary>
	/// The caller must already hold _syncRoot; this only copies the values of the three
	/// dictionaries into a new list.
	/// </summary>
	List<ChannelAnalyser2> CollectAllAnalysers()
	{
		var analysers = new List<ChannelAnalyser2>(_channelAnalysers.Values);
		analysers.AddRange(_reservedAnalysers.Values);
		analysers.AddRange(_replicationAnalysers.Values);

		return analysers;
	}
	void WaitOrForceStop(ChannelAnalyser2 analyser)
	{
		// Wait returns false when the analyser has not finished within 60000 ms, and only then is
		// ForceStop called.
		if (!analyser.Wait(60000))
		{
			analyser.ForceStop();
		}
	}
}
