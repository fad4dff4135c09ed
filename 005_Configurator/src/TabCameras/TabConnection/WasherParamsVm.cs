/*
 * Exposes a WasherParameters object, kept as given, to an OK/Cancel view whose header is passed to
 * the base class.
 */
using Gardalor.RealTimeFrameProviding;
using GUISDK.GuiEngine;

namespace Configurator.TabCameras.TabConnection
{
    [ViewAttribute(typeof(WasherParams))]
    class WasherParamsVm : ViewModelWithOkCancelOptions
    {
        public WasherParamsVm(string header, WasherParameters washerParameters) : base(header)
        {
            WasherParameters = washerParameters;
        }

        public WasherParameters WasherParameters { get; }
    }
}
