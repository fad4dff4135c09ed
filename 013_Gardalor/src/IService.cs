namespace Gardalor
{
    /// <summary>
    /// Marks a class or interface as a service that the application's service container resolves.
    /// How many instances the container makes is set by <see cref="ServiceRegModeAttribute"/>.
    /// </summary>
    public interface IService
    {
    }
}
