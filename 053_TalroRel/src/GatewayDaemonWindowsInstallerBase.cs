using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using System.ServiceProcess;

namespace TalroRel
{
    /// <summary>
    /// Installs the program as a Windows service (installutil): runs as LocalSystem, starts automatically, named
    /// after the program's assembly.
    /// </summary>
    [RunInstaller(true)]
    public abstract class WindowsServiceInstallerBase : Installer
    {
        protected WindowsServiceInstallerBase()
        {
            var name = Assembly.GetExecutingAssembly().GetName().Name;
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = name, DisplayName = name, StartType = ServiceStartMode.Automatic });
        }
    }
}
