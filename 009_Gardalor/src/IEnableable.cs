/*
 * Declares a service that reports whether it is enabled.
 */
using Gardalor;

public interface IEnableable : IService
{
    bool IsEnabled { get; }
}
