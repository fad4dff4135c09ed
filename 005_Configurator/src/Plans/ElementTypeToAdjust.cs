/*
 * Distinguishes the two kinds of plan element to adjust: sensors and relays.
 */
namespace Configurator.Plans
{
	public enum ElementTypeToAdjust
	{
		Sensor,
		Relay
	}
}
