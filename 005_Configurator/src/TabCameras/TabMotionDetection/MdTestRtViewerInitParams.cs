/*
 * Supplies a real-time viewer with the settings of one motion-detection test channel. Each
 * channel-related property reads the SecChannel stored by SetSecChannel at the moment it is
 * accessed, while real time, preview images and both sound streams have fixed values. An instance
 * can be handed to a viewer before SetSecChannel is called, and until then it reports the values
 * of a default SecChannel.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.Tour;

namespace Configurator.TabCameras.TabMotionDetection
{
	internal class MdTestRtViewerInitParams : RtViewerInitParams
	{
		public void SetSecChannel(SecChannel chDef)
		{
			_chDef = chDef;
		}

		public override PreferableStreamTypes PreferableStreamType
		{
			get
			{
				// Only a channel whose analysed stream is Secondary prefers the alternative
				// stream; Main and any other value prefer the main stream.
				if (_chDef.AnalyseStreamType != StreamTypes.Secondary)
				{
					return PreferableStreamTypes.Main;
				}
				return PreferableStreamTypes.Alternative;
			}
		}

		public override ViewerTitleParametersBase ViewerTitleParameters
		{
			get
			{
				// A new title object is built on each read, with 9-point captions showing position
				// and viewer description.
				RtViewerTitleParameters obj = new RtViewerTitleParameters
				{
					CaptionParameters = new CaptionParameters
					{
						CaptionFontSize = 9.0
					}
				};
				obj.SetInfoTypes(ViewerTitleInfoType.Position | ViewerTitleInfoType.ViewerDescription);
				return obj;
			}
		}

		public override bool IsRealTimeDisabled => false;

		public override bool IsPreviewImagesEnabled => false;

		public override SecChannel SecChannel => _chDef;

		public override List<PtzTour> PtzTourList
		{
			get
			{
				if (_chDef == null)
				{
					return new List<PtzTour>();
				}
				return _chDef.PTZTours;
			}
		}

		public override bool IsPtzEnabled
		{
			get
			{
				if (_chDef != null)
				{
					return _chDef.IsPTZ;
				}
				return false;
			}
		}

		public override string ChannelName => _chDef.Name;

		public override string ChannelDescription => _chDef.Description;

		public override bool IsProxyEnabled => _chDef.IsProxyEnabled;

		public override RotationModes MainStreamRotationMode => _chDef.MainStreamRotationMode;

		public override RotationModes AltStreamRotationMode => _chDef.AltStreamRotationMode;

		public override bool UseAlternativeStream => _chDef.UseAlternativeStream;

		public override bool HasMainSoundStream => false;

		public override bool HasAlternativeSoundStream => false;

		private SecChannel _chDef = new SecChannel();

		public MdTestRtViewerInitParams()
		{
			VideoViewerInitParamsDependencyInjector.Instance.InjectDependencies(this);
		}
	}
}
