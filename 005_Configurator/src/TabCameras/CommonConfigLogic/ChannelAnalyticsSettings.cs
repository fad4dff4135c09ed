/*
 * Exposes one camera channel's analytics settings through IChannelAnalyticsSettings by forwarding
 * each property and method straight to the SecChannel given at construction. Every set is written
 * into that channel at once, and every get reads the channel's current value. Nothing is cached
 * here apart from the general-settings object, which wraps the same channel. The nullable
 * properties get a value from the channel in their getters, and a null written to them is turned
 * into a concrete default before it reaches the channel.
 */
namespace Configurator.TabCameras.CommonConfigLogic
{
    using System;
    using System.Collections.Generic;

    using Gardalor;
    using Gardalor.Analysis;
    using Gardalor.Analysis.SoundAnalysis;
    using Gardalor.Config;
    using Gardalor.DecodingProviding;

    internal class ChannelAnalyticsSettings : IChannelAnalyticsSettings
    {
        /// <summary>
        /// The channel that all members read and write; it is set once in the constructor and never
        /// replaced.
        /// </summary>
        private readonly SecChannel _secChannel;

        public ChannelAnalyticsSettings(SecChannel secChannel)
        {
            this._secChannel = secChannel;
            // The general settings wrap the same channel instance, so edits made through either
            // object land in one place.
            this.ChannelGeneralSettings = new ConcreteChannelGeneralSettings(secChannel);
        }

        public IChannelGeneralSettings ChannelGeneralSettings { get; }

        public bool? IsDeviceMotionDetectorActive
        {
            get
            {
                return this._secChannel.IsCamMDEnabled;
            }
            set
            {
                // A null here is stored as false, so clearing the value switches the device motion
                // detector off rather than leaving it as it was.
                this._secChannel.IsCamMDEnabled = value.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Getter only: the map is never replaced through this class, and any change to its entries
        /// goes through the dictionary that SecChannel returns.
        /// </summary>
        public Dictionary<Guid, byte[]> AnalystsSettings
        {
            get
            {
                return this._secChannel.AnalystsSettings;
            }
        }

        /// <summary>
        /// Getter only, like AnalystsSettings; the list is whatever SecChannel's property returns.
        /// </summary>
        public List<Guid> AttachedAnalystsForEditing
        {
            get
            {
                return this._secChannel.AttachedAnalystsForEditing;
            }
        }

        public StreamTypes? AnalyseStreamType
        {
            get
            {
                return this._secChannel.AnalyseStreamType;
            }
            set
            {
                // Null falls back to StreamTypes.MainStream by name, whereas the nullable boolean
                // setters in this class fall back to false.
                this._secChannel.AnalyseStreamType = value.GetValueOrDefault(StreamTypes.MainStream);
            }
        }

        /// <summary>
        /// Опреелеяет включение детектора лиц.
        /// </summary>
        public bool IsFaceDetectorActive
        {
            get
            {
                return this._secChannel.IsFaceDetectorEnabled;
            }
            set
            {
                this._secChannel.IsFaceDetectorEnabled = value;
            }
        }

        /// <summary>
        /// Режим детектора лиц.
        /// </summary>
        public FdModes FaceDetectorMode
        {
            get
            {
                return this._secChannel.FaceDetectorMode;
            }
            set
            {
                this._secChannel.FaceDetectorMode = value;
            }
        }

        /// <summary>
        /// The parameter object is passed through as it is; no copy or check is made here, and a
        /// null is handed on unchanged.
        /// </summary>
        public SoundDetectorParameters SoundDetectorSettings
        {
            get
            {
                return this._secChannel.SoundDetectorSettings;
            }
            set
            {
                this._secChannel.SoundDetectorSettings = value;
            }
        }

        public bool IsSoundDetectorActive
        {
            get
            {
                return this._secChannel.SoundDetectorEnable;
            }
            set
            {
                this._secChannel.SoundDetectorEnable = value;
            }
        }

        public bool? IsSoundActive
        {
            get
            {
                return this._secChannel.IsSoundOn;
            }
            set
            {
                // Null is written as false. This is the same IsSoundOn flag that
                // ChannelArchiveSettings.IsSoundRecEnabled reads, so turning sound off here also
                // shows there.
                this._secChannel.IsSoundOn = value.GetValueOrDefault();
            }
        }

        public bool IsInteractiveSearchActive
        {
            get
            {
                return this._secChannel.IsInteractiveSearchEnabled;
            }
            set
            {
                this._secChannel.IsInteractiveSearchEnabled = value;
            }
        }

        public bool IsPerspectiveActive
        {
            get
            {
                return this._secChannel.PerspectiveEnable;
            }
            set
            {
                this._secChannel.PerspectiveEnable = value;
            }
        }

        /// <summary>
        /// The four object-size limits are plain floats passed through with no range check, and
        /// nothing here keeps a minimum below its maximum.
        /// </summary>
        public float MinIxObjHeight
        {
            get
            {
                return this._secChannel.MinIxObjHeight;
            }
            set
            {
                this._secChannel.MinIxObjHeight = value;
            }
        }

        public float MinIxObjWidth
        {
            get
            {
                return this._secChannel.MinIxObjWidth;
            }
            set
            {
                this._secChannel.MinIxObjWidth = value;
            }
        }

        public float MaxIxObjWidth
        {
            get
            {
                return this._secChannel.MaxIxObjWidth;
            }
            set
            {
                this._secChannel.MaxIxObjWidth = value;
            }
        }

        public float MaxIxObjHeight
        {
            get
            {
                return this._secChannel.MaxIxObjHeight;
            }
            set
            {
                this._secChannel.MaxIxObjHeight = value;
            }
        }

        /// <summary>
        /// Определяет включение многометочного детектора.
        /// </summary>
        public bool IsIndexatorActive
        {
            get
            {
                return this._secChannel.IsIndexatorEnabled;
            }
            set
            {
                this._secChannel.IsIndexatorEnabled = value;
            }
        }

        public bool MixtureDistributionEnabled
        {
            get
            {
                return this._secChannel.MixtureDistributionEnable;
            }
            set
            {
                this._secChannel.MixtureDistributionEnable = value;
            }
        }

        /// <summary>
        /// Passed through without a copy or check, the same way as SoundDetectorSettings.
        /// </summary>
        public PerspectiveInitialiseSettings PerspectiveSettings
        {
            get
            {
                return _secChannel.PerspectiveSettings;
            }
            set
            {
                _secChannel.PerspectiveSettings = value;
            }
        }

        public int CameraPositionIndex
        {
            get
            {
                return this._secChannel.CameraPositionIndex;
            }
            set
            {
                this._secChannel.CameraPositionIndex = value;
            }
        }

        public bool UseAnalysts
        {
            get
            {
                return this._secChannel.UseAnalysts;
            }
            set
            {
                this._secChannel.UseAnalysts = value;
            }
        }

        /// <summary>
        /// Both methods only delegate, so their results come entirely from SecChannel.
        /// </summary>
        public AdditionalDecodingInfo GetAdditionalDecodingInfo()
        {
            return this._secChannel.GetAdditionalDecodingInfo();
        }

        public bool IsAttachedAnyAnalyst()
        {
            return this._secChannel.IsAttachedAnyAnalyst();
        }
    }
}
