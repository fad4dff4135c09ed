using System;
using System.IO;
using CommonTools.RegistryKey;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests.PlateRecognition048
{
    /// <summary>
    /// The plate engines as an installation leaves them, for the tests of the plate plug-ins (the plug-ins cache
    /// where they found them, so one installation serves them all): the product's registry key with the folder, and
    /// in it the module folders of the Recar2 engine (modules/recar2) and of the Calvara SDK (with its version file).
    /// </summary>
    public sealed class PlateEngineInstall : IDisposable
    {
        public static readonly string RegistryKeyName = RegistryKeyUtil.GetComplexBrandKey("Auto\\").TrimEnd('\\');

        public PlateEngineInstall()
        {
            Folder = Path.Combine(Path.GetTempPath(), "i11b-engine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "modules", "recar2"));
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(RegistryKeyName))
                key.SetValue("Path", Folder);
        }

        public string Folder { get; }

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
