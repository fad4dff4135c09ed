/*
 * Delegate shapes: a per-channel on/off test, and a count from license parameters.
 */
using Gardalor.Config;

namespace Configurator.TabApplying
{
	internal delegate bool FunctionEnabledDelegate(SecChannel channel);

	internal delegate int FunctionEnabledCountDelegate(LicParams param);
}
