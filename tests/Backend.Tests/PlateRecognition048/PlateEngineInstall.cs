using System;
using System.Diagnostics;
using System.IO;
using CommonTools.RegistryKey;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests.PlateRecognition048
{
    /// <summary>
    /// The plate engines as an installation leaves them, for the tests of the plate plug-ins (the plug-ins cache
    /// where they found them, so one installation serves them all): the product's registry key with the folder, and
    /// in it the module folders of the Recar2 engine (modules/recar2) and of the Calvara SDK (with its version file),
    /// and the plug-ins' configuration folder (AutoVPRS), where the Firebird server (its own user) writes the car
    /// database.
    /// </summary>
    public sealed class PlateEngineInstall : IDisposable
    {
        public static readonly string RegistryKeyName = RegistryKeyUtil.GetComplexBrandKey("Auto\\").TrimEnd('\\');

        public PlateEngineInstall()
        {
            Folder = Path.Combine(Path.GetTempPath(), "i11b-engine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "modules", "recar2"));
            var config = Directory.CreateDirectory(Path.Combine(Folder, "AutoVPRS")).FullName;
            using (var chmod = Process.Start(new ProcessStartInfo("chmod", "777 \"" + config + "\"") { UseShellExecute = false }))
                chmod.WaitForExit();
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(RegistryKeyName))
                key.SetValue("Path", Folder);
        }

        public string Folder { get; }

        /// <summary>The password of the test server's SYSDBA (ISC_PASSWORD, else masterkey).</summary>
        public static string FirebirdPassword => Environment.GetEnvironmentVariable("ISC_PASSWORD") ?? "masterkey";

        /// <summary>The Calvara SDK's folders and version file, where 052 looks for them (its paths end in "\").</summary>
        public void InstallCalvaraSdk(Gardalor.IMcLogger logger)
        {
            PlateRecognition.Common.PlateRecognitionCommon.Logger = logger;
            Directory.CreateDirectory(SdkPaths.AaotbPath);
            Directory.CreateDirectory(SdkPaths.EoawtPath);
            Directory.CreateDirectory(Path.GetDirectoryName(SdkPaths.SdkVersionPath));
            File.WriteAllText(SdkPaths.SdkVersionPath, SdkPaths.SdkVersion);
        }

        public void Dispose()
        {
            RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).DeleteSubKeyTree(RegistryKeyName, false);
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("Plate engine")]
    public sealed class PlateEngineCollection : ICollectionFixture<PlateEngineInstall>
    {
    }
}
