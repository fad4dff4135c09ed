/*
 * Supplies RtViewer initialisation settings for the motion test view, read from the SecChannel
 * given to SetSecChannel. Until that call the values come from an empty SecChannel. Sound streams
 * and preview images are switched off and real time stays on. The title uses a 9-point caption
 * with time added as optional information.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.Tour;
using Localization.Strings.Configurator;

namespace Configurator
{
    class MdTestRtViewerInitParams : RtViewerInitParams
    {
        #region Поля
        /// <summary>
        /// Starts as an empty channel so the getters have an object to read before SetSecChannel
        /// runs.
        /// </summary>
        private SecChannel _chDef = new SecChannel();
        #endregion

        #region Методы

        public void SetSecChannel(SecChannel chDef)
        {
            _chDef = chDef;
        }
        #endregion

        #region Свойства
        public override PreferableStreamTypes PreferableStreamType
        {
            get
            {
                // Only a Secondary analysis stream selects the secondary stream; Main and any
                // other value select the primary.
                return _chDef.AnalyseStreamType != StreamTypes.Secondary ? PreferableStreamTypes.Primary : PreferableStreamTypes.Secondary;
            }
        }

        public override IViewerTitleParameters ViewerTitleParameters
        {
            get
            {
                // A new parameters object is built on every read.
                var result = new ViewerTitleParameters
                {
                    CaptionParameters = new CaptionParameters { CaptionFontSize = 9 }
                };

                result.ShowOptionally(ViewerTitleInfoType.Time);

                return result;
            }
        }

        public override bool IsRealTimeDisabled
        {
            get { return false; }
        }

        public override bool IsPreviewImagesEnabled
        {
            get { return false; }
        }

        public override SecChannel SecChannel
        {
            get { return _chDef; }
        }

        public override List<PtzTour> PtzTourList
        {
            // The null checks here give an empty tour list and no PTZ when SetSecChannel was
            // passed null.
            get { return _chDef != null ? _chDef.PTZTours : new List<PtzTour>(); }
        }

        public override bool IsPtzEnabled
        {
            get { return _chDef != null && _chDef.IsPTZ; }
        }

        public override string ChannelName
        {
            get { return _chDef.Name; }
        }
        public override string ChannelDescription
        {
            get { return _chDef.Description; }
        }
        public override bool IsProxyEnabled
        {
            get { return _chDef.IsProxyEnabled; }
        }
        public override RotationModes MainStreamRotationMode
        {
            get { return _chDef.MainStreamRotationMode; }
        }
        public override RotationModes AltStreamRotationMode
        {
            get { return _chDef.AltStreamRotationMode; }
        }
        public override bool UseAlternativeStream
        {
            get { return _chDef.UseAlternativeStream; }
        }
        public override bool HasMainSoundStream
        {
            get { return false; }
        }

        public override bool HasAlternativeSoundStream
        {
            get { return false; }
        }
        #endregion
    }
}
