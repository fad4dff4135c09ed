/*
 * Serializable display settings for the heat-map visualizer: show flag, scale and color scheme.
 * Each field is optional, so data lacking a field deserializes with its default. A ShowHeatMap
 * value present in the data is moved into the show flag after deserialization.
 */
using System;
using System.Runtime.Serialization;

using HeatMaps.Logic;

namespace HeatMaps
{
    [Serializable]
    internal class HeatMapVisualizerParams
    {
        [OptionalField]
        [System.Obsolete]
        public Gardalor.GUI.ParameterWithChangeHandler<bool> ShowHeatMap;

        [OptionalField]
        private bool _isShowHeatMap;

        [OptionalField]
        private Scale _scaleType;

        [OptionalField]
        private ImageColorScheme _colorScheme;

        public bool IsShowHeatMap
        {
            get => _isShowHeatMap;
            set => _isShowHeatMap = value;
        }

        public Scale ScaleType
        {
            get => _scaleType;
            set => _scaleType = value;
        }

        public ImageColorScheme ColorScheme
        {
            get => _colorScheme;
            set => _colorScheme = value;
        }

        public static HeatMapVisualizerParams Create()
        {
            return new HeatMapVisualizerParams();
        }

        /// <summary>
        /// Private, so new instances come only from Create and start with showing off and default
        /// enum values.
        /// </summary>
        private HeatMapVisualizerParams()
        {
        }

        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // The value is copied once and the field is then set to null, so later serialization
            // stores null for it.
            if (ShowHeatMap != null)
            {
                _isShowHeatMap = ShowHeatMap.GetValue();
                ShowHeatMap = null;
            }
        }
    }
}
