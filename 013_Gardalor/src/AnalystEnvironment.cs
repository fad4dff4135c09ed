/*
 * Bundles motion-detector zones and legacy perspective settings, carried together as one value for
 * an analyst.
 */
using System.Collections.Generic;

namespace Gardalor
{
    public struct AnalystEnvironment
    {
        public List<Gardalor.Analysis.MDZone> mdZones;
        public Gardalor.Analysis.BasePerspectiveInitialiseSettings perspectiveSettings;
    }
}
