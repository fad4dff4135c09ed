namespace Configurator
{
    /// <summary>The older shell's user settings that its stages bar reads (nothing sets them: the news band stays hidden).</summary>
    internal static class Props
    {
        public static bool NewsSeen { get; set; }
    }
}
