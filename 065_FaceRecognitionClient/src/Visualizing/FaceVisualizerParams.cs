/*
 * Serializable settings for one visualizer cell: panel view mode, auto-selection of new cards,
 * what extra info cards show, and an identified-only flag. FaceViewerPanelController keeps one
 * instance in the cell's ParamsRef and passes it to both view and view model.
 */
using System;
using System.Runtime.Serialization;

namespace FaceRecognition.Client.Visualizing
{
    [Serializable]
    // ReSharper disable once InconsistentNaming
    internal class FaceVisualizerParams
    {
        /// <summary>
        /// [OptionalField] lets data saved without this field still deserialize, leaving the
        /// default value: 0 for enums, false for bools.
        /// </summary>
        [OptionalField] private FacePanelViewModes _viewMode;

        public FacePanelViewModes ViewMode
        {
            get { return _viewMode; }
            set { _viewMode = value; }
        }

        [OptionalField] private bool _disableAutoSelectNewRecord;

        public bool DisableAutoSelectNewRecord
        {
            get { return _disableAutoSelectNewRecord; }
            set { _disableAutoSelectNewRecord = value; }
        }

        [OptionalField] private FacePanelAdditionalInfoTypes _facePanelAdditionalInfoType;
        public FacePanelAdditionalInfoTypes FacePanelAdditionalInfoType
        {
            get { return _facePanelAdditionalInfoType; }
            set { _facePanelAdditionalInfoType = value; }
        }

        [OptionalField]
        private bool _onlyIdentifiedFaces;
        public bool OnlyIdentifiedFaces
        {
            get { return _onlyIdentifiedFaces; }
            set { _onlyIdentifiedFaces = value; }
        }
    }
}
