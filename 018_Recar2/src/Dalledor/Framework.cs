using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

// Assembly, path and platform helpers of the Dalledor base library (missing from the repository), written from their
// callers in the Recar2 engine.
namespace Dalledor.Framework
{
    /// <summary>What an assembly tells of itself in its attributes.</summary>
    public sealed class AssemblyInfo
    {
        public AssemblyInfo(Assembly assembly)
        {
            Assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
        }

        public Assembly Assembly { get; }

        public string Title => Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? Assembly.GetName().Name;

        public string Product => Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? Assembly.GetName().Name;

        public string Configuration => Assembly.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration;

        public Version Version => Assembly.GetName().Version;

        /// <summary>Null when the assembly has no informational version.</summary>
        public string InformationalVersion => Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;

        /// <summary>The commit time of the build, from the assembly's time-stamp attribute; null when it has none.</summary>
        public DateTime? CommitDate
        {
            get
            {
                var stamp = Assembly.GetCustomAttributes().FirstOrDefault(a => a.GetType().Name == "AssemblyTimeStampAttribute");
                return stamp?.GetType().GetProperty("CommitTimeStamp")?.GetValue(stamp) as DateTime?;
            }
        }
    }

}

namespace Dalledor.Diagnostics
{
    public static class DirectoryNameGenerator
    {
        /// <summary>The folder of the assembly's file (of this library when none is given).</summary>
        public static string FromAssemblyLocation(Assembly assembly = null) =>
            Path.GetDirectoryName((assembly ?? typeof(DirectoryNameGenerator).Assembly).Location);
    }

    public static class FileNameGenerator
    {
        /// <summary>A relative file name rooted at the folder of this library; a rooted one is kept.</summary>
        public static string FromAssemblyLocation(string fileName) =>
            Path.IsPathRooted(fileName) ? fileName : Path.Combine(DirectoryNameGenerator.FromAssemblyLocation(), fileName);

        public static string FromAssemblyLocation(Assembly assembly) => assembly.Location;
    }

    public enum PlatformToolset
    {
        Vc14 = 140,
        vc140 = Vc14,
    }

    public static class VCRedistChecker
    {
        /// <summary>
        /// Whether the Visual C++ runtime of the toolset is installed, as its registry key tells on Windows. The runtime
        /// is the native engine's; elsewhere the engine is its stand-in, which needs none.
        /// </summary>
        public static bool IsInstalled(PlatformToolset toolset)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return true;
            var version = ((int)toolset / 10).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
            var platform = Environment.Is64BitProcess ? "x64" : "x86";
            using (var key = Registry.LocalMachine.OpenSubKey($@"SOFTWARE\Microsoft\VisualStudio\{version}\VC\Runtimes\{platform}"))
                return key != null && Convert.ToInt32(key.GetValue("Installed", 0)) == 1;
        }
    }
}

namespace Dalledor.AppServices
{
    public enum ApplicationProfileRootUsage
    {
        Local,
        Roaming,
        Common,
    }

    public enum ApplicationProfileDirectoryUsage
    {
        Configuration,
        LogFiles,
        Data,
    }

    /// <summary>The per-user (or common) data folder of an application: &lt;app data&gt;/&lt;company&gt;/&lt;product&gt;.</summary>
    public sealed class ApplicationProfileService
    {
        public ApplicationProfileService(string company, string product)
        {
            Company = company;
            Product = product;
        }

        public string Company { get; }

        public string Product { get; }

        public ApplicationProfileRoot GetRoot(ApplicationProfileRootUsage usage)
        {
            var folder = usage == ApplicationProfileRootUsage.Local ? Environment.SpecialFolder.LocalApplicationData
                : usage == ApplicationProfileRootUsage.Roaming ? Environment.SpecialFolder.ApplicationData
                : Environment.SpecialFolder.CommonApplicationData;
            return new ApplicationProfileRoot(Path.Combine(Environment.GetFolderPath(folder), Company, Product));
        }
    }

    public sealed class ApplicationProfileRoot
    {
        private readonly List<ApplicationProfileDirectory> _directories = new List<ApplicationProfileDirectory>();

        public ApplicationProfileRoot(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public IReadOnlyList<ApplicationProfileDirectory> Directories => _directories;

        public ApplicationProfileDirectory RegisterDirectory(string name, ApplicationProfileDirectoryUsage usage)
        {
            var directory = new ApplicationProfileDirectory(Path.Combine(FullPath, name), usage);
            _directories.Add(directory);
            return directory;
        }
    }

    public sealed class ApplicationProfileDirectory
    {
        public ApplicationProfileDirectory(string fullPath, ApplicationProfileDirectoryUsage usage)
        {
            FullPath = fullPath;
            Usage = usage;
        }

        public string FullPath { get; }

        public ApplicationProfileDirectoryUsage Usage { get; }

        public void EnsureExists() => Directory.CreateDirectory(FullPath);
    }
}
