/*
 * Mutable struct pairing a CamerasPositions value with a name.
 */
using CommonTools.Indexator;

namespace Configurator.TabCameras.TabAnalyze
{
	internal struct CamPosition
	{
		public CamerasPositions Cps;
		public string Name;
	}
}
