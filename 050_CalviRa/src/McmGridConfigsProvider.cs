/*
 * Serves a video grid with fixed policy answers and a channel tree built from MCM file
 * information. FillRootSecObject builds a root object with one child per file and one channel per
 * track, and records each channel in _channelDescriptions. Until it runs, the stored root is null.
 * TryGetChannelDescription, IsSoundReceivingEnabled and GetRootSecObjectDescription read that
 * state, and so does StartArchiveExport. Export allows every channel under the root and selects
 * either one given channel or each distinct channel shown in the grid viewers. It then opens a
 * window covering one minute either side of the requested time. Most other members return
 * constants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK.Controls;

namespace CalviRa
{
	public class McmGridConfigsProvider : IGridConfigsProvider, IArchiveExportable
	{
		public bool IsTabSwitchingEnabled
		{
			get
			{
				return true;
			}
		}

		public bool IsAutoAcceptAlarmEnabled
		{
			get
			{
				return false;
			}
		}

		public int AutoAcceptAlarmPeriod
		{
			get
			{
				return 0;
			}
		}

		public ChannelDisplayModes DefaultChannelDisplayMode
		{
			get
			{
				return ChannelDisplayModes.AllAvaliable;
			}
		}

		public double ArchiveStartPlayOffsetSecs
		{
			get
			{
				return -20.0;
			}
		}

		public bool IsArchiveMarksDisabled
		{
			get
			{
				return true;
			}
		}

		public bool IsArchiveSourcesSwitchDisabled
		{
			get
			{
				return true;
			}
		}

		public bool IsVisualizeLowQuality
		{
			get
			{
				return true;
			}
		}

		public int MaxBufferedReadArchiveFrames
		{
			get
			{
				// Read from PlayerSettings on every access rather than cached here.
				return PlayerSettings.GetMaxBufferedReadArchiveFrames();
			}
		}

		public bool IsGridLinesDisabled
		{
			get
			{
				return false;
			}
		}

		public bool IsAnalyticsEnabled
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Each provider instance gets its own title parameters object.
		/// </summary>
		public IViewerTitleParameters ViewerTitleParameters { get; } = new ViewerTitleParameters();

		/// <summary>
		/// avaliableGridTypes and exportOwner are not null-checked. GetAllowedGridTypes hands back
		/// whatever list was passed, null included.
		/// </summary>
		public McmGridConfigsProvider(GridConfig gridConfig, List<GridTypes> avaliableGridTypes, Window exportOwner, IArchiveIntervalsProvider archiveIntervalsProvider, McmArchiveFramesReceiverFabric archiveFramesReceiverFabric, IChannelsConfigReader channelsConfigReader, IMultiServerConfigReader multiServerConfigReader)
		{
			if (gridConfig == null)
				throw new ArgumentNullException("gridConfig");
			if (archiveIntervalsProvider == null)
				throw new ArgumentNullException("archiveIntervalsProvider");
			if (archiveFramesReceiverFabric == null)
				throw new ArgumentNullException("archiveFramesReceiverFabric");
			if (channelsConfigReader == null)
				throw new ArgumentNullException("channelsConfigReader");
			if (multiServerConfigReader == null)
				throw new ArgumentNullException("multiServerConfigReader");
			_avaliableGridTypes = avaliableGridTypes;
			_gridConfig = gridConfig;
			_exportOwner = exportOwner;
			_archiveIntervalsProvider = archiveIntervalsProvider;
			_archiveFramesReceiverFabric = archiveFramesReceiverFabric;
			_channelsConfigReader = channelsConfigReader;
			_multiServerConfigReader = multiServerConfigReader;
		}

		public ISecObjectDescription FillRootSecObject(IEnumerable<McmFileInfo> mcmFiles)
		{
			// A new CommonConfig is created on every call, so each call builds a fresh tree. Only
			// _channelDescriptions carries over between calls.
			CommonConfig commonConfig = new CommonConfig();
			SecObject rootSecObject = commonConfig.ChannelsConfig.RootSecObject;
			foreach (McmFileInfo mcmFileInfo in mcmFiles)
			{
				// Only the file name part is kept, so a path such as C:\rec\a.mcm gives an object
				// named a.mcm.
				SecObject secObject = new SecObject
				{
					Name = Path.GetFileName(mcmFileInfo.FileName),
					channels = new List<SecChannel>()
				};
				// The object is attached to the root before its channels are filled. The channels
				// go into the same list instance afterwards.
				commonConfig.ChannelsConfig.AddSingleSecObject(rootSecObject, secObject);
				foreach (McmTrackInfo mcmTrackInfo in mcmFileInfo.TracksInfo)
				{
					SecChannel secChannel = new SecChannel
					{
						Id = mcmTrackInfo.ChannelId,
						Name = mcmTrackInfo.ChannelName,
						ArchiveEnabled = true,
						ArchiveMode = ChannelArchiveModes.AlwaysOn,
						ArchiveStreamType = StreamTypes.Main,
						MainStreamRotationMode = mcmTrackInfo.ArchiveRotationMode,
						IsSoundOn = mcmTrackInfo.IsSoundOn
					};
					secObject.channels.Add(secChannel);
					// Descriptions accumulate across calls and the list is never cleared. A
					// repeated channel id therefore resolves to the first description added.
					_channelDescriptions.Add(secChannel);
				}
				// The change notification is sent once per file, after all of that file's tracks
				// are added.
				commonConfig.NotifyChannelsConfigChanged();
			}
			_secObjectDescription = rootSecObject;
			return _secObjectDescription;
		}

		public void StartArchiveExportWithChannelsAutoSelection(DateTime exportUtcTime)
		{
			// Guid.Empty tells StartArchiveExport to take its channels from the grid viewers
			// instead of a single channel.
			StartArchiveExport(exportUtcTime, Guid.Empty);
		}

		public void StartArchiveExport(DateTime exportUtcTime, Guid selectedChannelId)
		{
			try
			{
				ArchiveExport archiveExport = new ArchiveExport(_archiveIntervalsProvider, _channelsConfigReader, _multiServerConfigReader);
				// IsArchiveForbidden returns false for every id, so this ends up as every channel
				// id under the root. If FillRootSecObject has not run, the root is null and the
				// exception falls into the catch below.
				List<Guid> allowedChannels = (from description in GetRootSecObjectDescription().GetAllChildrenChannelDescriptions()
					select description.Id into guid
					where !IsArchiveForbidden(guid)
					select guid).ToList<Guid>();
				List<Guid> selectedChannels = new List<Guid>();
				if (selectedChannelId == Guid.Empty)
				{
					// Channels are collected in viewer order without duplicates. For example,
					// viewers showing A, B, A yield [A, B].
					foreach (GridViewerInfo gridViewerInfo in _gridConfig.GetViewersInfo())
					{
						Guid channelId = gridViewerInfo.ChannelId;
						if (!selectedChannels.Contains(channelId))
						{
							selectedChannels.Add(channelId);
						}
					}
				}
				else
				{
					selectedChannels.Add(selectedChannelId);
				}
				GridArchiveExportParams exportParams = new GridArchiveExportParams(selectedChannels, allowedChannels, new Dictionary<Guid, bool>());
				McmArchiveViewerInitParams archiveViewerInitParams = new McmArchiveViewerInitParams(_secObjectDescription);
				VideoViewerInitParamsDependencyInjector.Instance.InjectDependencies(archiveViewerInitParams);
				// The export interval spans two minutes centred on the requested time. For
				// example, 12:00:00 UTC gives 11:59:00 to 12:01:00.
				archiveExport.Initialize(_archiveFramesReceiverFabric, GetRootSecObjectDescription(), exportParams, exportUtcTime.AddMinutes(-1.0), exportUtcTime.AddMinutes(1.0), archiveViewerInitParams, true, true);
				// Show is not modal, so this method returns while the export window stays open.
				new McStyledWindow
				{
					Title = Localization.Strings.GUI.AviConverter.WindowTitle,
					Content = archiveExport,
					Owner = _exportOwner,
					ResizeMode = ResizeMode.NoResize,
					SizeToContent = SizeToContent.WidthAndHeight,
					WindowStartupLocation = WindowStartupLocation.CenterScreen
				}.Show();
			}
			catch (Exception ex)
			{
				// Any failure while preparing the export is logged and swallowed. In that case no
				// window is shown and the caller gets no signal.
				ErrorLogger.LogException(ex, "ArchiveViewerLogic -> StartExport");
			}
		}

		public bool IsRealtimeForbidden(Guid channelId)
		{
			return false;
		}

		public bool IsArchiveForbidden(Guid channelId)
		{
			return false;
		}

		public bool CanChangeChannelMode(Guid channelId)
		{
			return true;
		}

		public bool DeviceSupportsConcurrentAccess(Guid channelId)
		{
			return true;
		}

		public bool CanUseArchiveExport()
		{
			return true;
		}

		public bool IsForbideOpenInBrowser()
		{
			return true;
		}

		public bool IsMonitoringAlarmCellEnabled()
		{
			return false;
		}

		public bool CanConfigure()
		{
			return true;
		}

		public bool IsGuardChannel(Guid channelId)
		{
			return false;
		}

		public void AddGuardChannel(Guid channelId)
		{
		}

		public void RemoveGuardChannel(Guid channelId)
		{
		}

		public List<GridTypes> GetAllowedGridTypes()
		{
			// Returns the same list instance passed to the constructor, so callers share it.
			return _avaliableGridTypes;
		}

		public IChannelDescription TryGetChannelDescription(Guid channelId)
		{
			// List.Find returns the first match, or null when no description has this id.
			return this._channelDescriptions.Find((IChannelDescription description) => description.Id == channelId);
		}

		public ISecObjectDescription GetRootSecObjectDescription()
		{
			return _secObjectDescription;
		}

		public List<GridViewerInfo> GetViewersInfo()
		{
			return _gridConfig.GetViewersInfo();
		}

		public bool IsSoundReceivingEnabled(Guid channelId)
		{
			// An unknown channel id yields false through FirstOrDefault.
			return (from channelDescription in _channelDescriptions
				where channelDescription.Id == channelId
				select channelDescription.IsSoundOn).FirstOrDefault<bool>();
		}

		public bool IsMonitoringAlarmCell(int placeIndex)
		{
			return false;
		}

		public bool IsMonitoringAlarmCell(int placeIndex, GridTypes gridType)
		{
			return false;
		}

		public bool IsUserAlarmChannelAllowed(Guid channelId)
		{
			return false;
		}

		public bool IsLocalChannelAlarmEnabled()
		{
			return false;
		}

		private readonly List<GridTypes> _avaliableGridTypes;
		private readonly GridConfig _gridConfig;
		private readonly Window _exportOwner;
		private readonly IArchiveIntervalsProvider _archiveIntervalsProvider;
		private readonly McmArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
		private readonly IChannelsConfigReader _channelsConfigReader;
		private readonly IMultiServerConfigReader _multiServerConfigReader;
		/// <summary>
		/// Filled only by FillRootSecObject and searched linearly by both lookup methods.
		/// </summary>
		private readonly List<IChannelDescription> _channelDescriptions = new List<IChannelDescription>();
		/// <summary>
		/// Null until FillRootSecObject assigns the root it built.
		/// </summary>
		private ISecObjectDescription _secObjectDescription;
	}
}
