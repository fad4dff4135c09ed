/*
 * Supplies the common config from the current GatewayServerBuilder, or null when no builder is
 * available. ConfigExists tests exactly that.
 */
using System;
using Gardalor; 
using Gardalor.Config;

namespace TalroRel
{
	class GatewayCommonConfigReader : IService, ICommonConfigReader
	{
		public event Action ConfigOnServerChangedCritical;
		public event Action ConfigOnServerChanged;

		public bool ConfigExists
		{
			get { return GetCommonConfig() != null; }
		}

		public CommonConfig GetCommonConfig()
		{
			GatewayServerBuilder gsb;
			if (!GatewayServerBuilder.TryGatewayServerBuilder(out gsb))
			{
				return null;
			}
			return gsb.Config;
		}

	}
}
