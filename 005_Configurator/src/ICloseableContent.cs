namespace Configurator
{
    /// <summary>
    /// The content of the older shell's window that may refuse to close (ConfiguratorMain asks it
    /// before its window closes). GUISDK's ICloseableContent has no such question.
    /// </summary>
    public interface ICloseableContent
    {
        bool CanBeClosed { get; }
    }
}
