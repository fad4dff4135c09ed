using System;

/// <summary>Folders of the installed program.</summary>
public static partial class AppPaths
{
    /// <summary>The program's folder.</summary>
    public static string GetAppDirectory()
    {
        return AppDomain.CurrentDomain.BaseDirectory;
    }

    /// <summary>The installation's root folder (its Doc/ holds the help files): the program's folder.</summary>
    public static string GetRootDirectory()
    {
        return GetAppDirectory();
    }
}
