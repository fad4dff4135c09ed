/*
 * Service contract that exposes one availability flag.
 */
using Gardalor;

public interface IStatusProbe : IService
{
	bool IsAvailable { get; }
}
