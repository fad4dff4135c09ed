using System.Configuration;

/// <summary>What a program shows of itself in its title: its release and the prefix of its product class.</summary>
public class ProgramInfo
{
    /// <summary>The release (the program's version as the product names it).</summary>
    public string Release { get; set; }

    /// <summary>The prefix of the product's class (appSettings "Class2Prefix"; empty when not set).</summary>
    public string Class2Prefix { get; set; }
}

/// <summary>The running program's ProgramInfo.</summary>
public static class ProgramInfoProvider
{
    public static ProgramInfo ProgramInfo
    {
        get
        {
            return new ProgramInfo
            {
                Release = ApplicationInfo.GetVersionInfo().GetVersionString(),
                Class2Prefix = ConfigurationManager.AppSettings["Class2Prefix"] ?? string.Empty
            };
        }
    }
}
