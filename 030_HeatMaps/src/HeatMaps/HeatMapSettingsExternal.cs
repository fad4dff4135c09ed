/*
 * Serializable settings loaded from a file by HeatMapPlugin.SerializeSettings; saving heat-map
 * data is off by default.
 */
using System;
using System.Windows;

namespace HeatMaps
{
	[Serializable]
	public class HeatMapSettingsExternal
	{
		public bool NeedToShowHeatMap { get; set; }
		public bool IsSaveHMData { get; set; }

		public HeatMapSettingsExternal()
		{
			IsSaveHMData = false;
		}
	}
}
