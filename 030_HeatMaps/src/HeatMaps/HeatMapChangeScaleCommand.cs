/*
 * Serializable command objects that HeatMapPlugin.ProcessCommand recognizes by type to change the
 * color scheme, the scale or the on-screen display.
 */
using System;
using HeatMaps.Logic;

namespace HeatMaps
{
	[Serializable]
	public class HeatMapChangeColorSchemeCommand
	{
		public ImageColorScheme Scheme { get; set; }

		public HeatMapChangeColorSchemeCommand(ImageColorScheme scheme)
		{
			Scheme = scheme;
		}
	};

	[Serializable]
	public class HeatMapChangeScaleCommand
	{
		public Scale Scale { get; set; }

		public HeatMapChangeScaleCommand(Scale scale)
		{
			Scale = scale;
		}
	};

	[Serializable]
	public class HeatMapChangeShowCommand
	{
		/// <summary>
		/// True turns display events on and forces a fresh image; false only stops them.
		/// </summary>
		public bool Show { get; set; }

		public HeatMapChangeShowCommand(bool show)
		{
			Show = show;
		}
	}
}
