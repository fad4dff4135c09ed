using System;
using System.IO;

public static partial class AppPaths
{
    /// <summary>
    /// Where the configurator keeps the images of the plans it loaded from the servers, a folder per configuration
    /// (CallevelGorizontConfig/Configurator/Plans in the user's application data).
    /// </summary>
    public static string PlansImagesPathConfigurator
    {
        get
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CallevelGorizontConfig",
                "Configurator", "Plans");
        }
    }
}
