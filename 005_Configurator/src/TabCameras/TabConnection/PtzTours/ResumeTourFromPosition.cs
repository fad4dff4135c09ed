/*
 * Where a resumed tour continues; each member carries a key string in its Description attribute.
 */
using System.ComponentModel;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    internal enum ResumeTourFromPosition
    {
        [Description("Configurator.ToursControl.ContinueFromFirstPreset")]
        AtFirst,
        [Description("Configurator.ToursControl.ContinueFromLastPreset")]
        FromPrevious,
    }
}
