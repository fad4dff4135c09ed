using System.Drawing;

namespace SolraRix.Properties
{
    /// <summary>The tray monitor's resources: its tray icon (the system's application icon; the product's icon is not in the repository).</summary>
    internal static class Resources
    {
        public static Icon CallevelGorizont
        {
            get { return SystemIcons.Application; }
        }
    }
}
