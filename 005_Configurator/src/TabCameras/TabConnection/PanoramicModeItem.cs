/*
 * Pairs a panoramic mode with its display name; ToString returns the name, so a list of these
 * items shows the name by default.
 */
using Gardalor.RealTimeFrameProviding;

namespace Configurator.TabCameras.TabConnection
{
    class PanoramicModeItem
    {
        public string ModeName { get; }
        public PanoramicMode PanoramicMode { get; }

        public PanoramicModeItem(string modeName, PanoramicMode mode)
        {
            PanoramicMode = mode;
            ModeName = modeName;
        }

        public override string ToString()
        {
            return ModeName;
        }
    }
}
