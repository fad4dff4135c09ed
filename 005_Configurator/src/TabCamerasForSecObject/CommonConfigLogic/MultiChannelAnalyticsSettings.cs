/*
 * Presents a group of channels through the single-channel analytics settings interface. The
 * group's own state is limited to a general-settings wrapper built over the same channel list and
 * to the channel list itself, which only IsAttachedAnyAnalyst reads. The three nullable flags are
 * set to null in the constructor and are readonly, so they stay null for the object's whole life.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.SoundAnalysis;
using Gardalor.DecodingProviding;
using Gardalor.Config;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
	internal class MultiChannelAnalyticsSettings : IChannelAnalyticsSettings
	{
		private readonly bool? _isDeviceMotionDetectorActive;
		private readonly bool? _isSoundActive;
		private readonly StreamTypes? _analyseStreamType;

		private readonly List<SecChannel> _secChannels;

		public MultiChannelAnalyticsSettings(List<SecChannel> secChannels)
		{
			_secChannels = secChannels;
			// The general settings wrapper gets the same list instance, so both objects see the
			// same channels.
			ChannelGeneralSettings = new MultiChannelGeneralSettings(secChannels);
			_isDeviceMotionDetectorActive = null;
			_isSoundActive = null;
			_analyseStreamType = null;
		}

		public IChannelGeneralSettings ChannelGeneralSettings { get; }

		/// <summary>
		/// Always null: the readonly field is assigned only in the constructor, to null.
		/// </summary>
		public bool? IsDeviceMotionDetectorActive => _isDeviceMotionDetectorActive;

		public bool? IsSoundActive => _isSoundActive;

		public StreamTypes? AnalyseStreamType => _analyseStreamType;

		// The per-channel analytics are not edited for several channels at once: they read as empty and take no value.
		public bool IsFaceDetectorActive { get => false; set { } }

		public FdModes FaceDetectorMode { get => FdModes.No; set { } }

		/// <summary>
		/// Both analyst collections come back as null rather than empty, so callers must check for
		/// null before enumerating.
		/// </summary>
		public Dictionary<System.Guid, byte[]> AnalystsSettings => null;

		public List<System.Guid> AttachedAnalystsForEditing => null;

		/// <summary>
		/// True as soon as one channel reports an attached analyst; an empty channel list gives
		/// false.
		/// </summary>
		public bool IsAttachedAnyAnalyst() => _secChannels.Any(channel => channel.IsAttachedAnyAnalyst());

		public SoundDetectorParameters SoundDetectorSettings { get => null; set { } }

		public bool IsSoundDetectorActive { get => false; set { } }

		public PerspectiveInitialiseSettings PerspectiveSettings { get => null; set { } }

		public bool IsPerspectiveActive { get => false; set { } }

		public bool IsInteractiveSearchActive { get => false; set { } }

		public bool IsIndexatorActive { get => false; set { } }

		public int CameraPositionIndex { get => 0; set { } }

		public bool MixtureDistributionEnabled { get => false; set { } }

		public float MinIxObjHeight { get => 0; set { } }

		public float MinIxObjWidth { get => 0; set { } }

		public float MaxIxObjWidth { get => 0; set { } }

		public float MaxIxObjHeight { get => 0; set { } }

		public bool UseAnalysts { get => false; set { } }

		/// <summary>
		/// Returns null, so there is no decoding info for the group.
		/// </summary>
		public AdditionalDecodingInfo GetAdditionalDecodingInfo() => null;
	}
}
