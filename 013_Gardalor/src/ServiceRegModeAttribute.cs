/*
 * Attribute for classes or interfaces naming a registration mode, Singleton by default; only the
 * constructor sets RegMode.
 */
using System;

namespace Gardalor
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public class ServiceRegModeAttribute : Attribute
	{
		public enum Mode : int { Singleton, InstancePerResolve };
		public Mode RegMode { get; private set; }
		public ServiceRegModeAttribute(Mode mode = Mode.Singleton)
		{
			RegMode = mode;
		}
	}
}
