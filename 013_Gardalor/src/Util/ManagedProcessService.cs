using System.Diagnostics;
using System.IO;

namespace Gardalor.Util
{
    /// <summary>Which processes to find: those of an executable's name.</summary>
    public class ManagedProcessParams
    {
        public ManagedProcessParams(string exeName)
        {
            ExeName = exeName;
        }

        public string ExeName { get; private set; }
    }

    /// <summary>Finds the running processes of the programs of this product.</summary>
    public interface IManagedProcessService
    {
        /// <summary>The processes that match; the caller disposes them.</summary>
        Process[] GetProcessesByParams(ManagedProcessParams processParams);
    }

    /// <summary>The processes of an executable, by its name without the extension (as the system names them), and their start.</summary>
    public class ManagedProcessService : IManagedProcessService
    {
        public Process[] GetProcessesByParams(ManagedProcessParams processParams)
        {
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processParams.ExeName));
        }

        /// <summary>The same as GetProcessesByParams, under the name that the server's update calls.</summary>
        public Process[] GetProcessesByName(ManagedProcessParams processParams)
        {
            return GetProcessesByParams(processParams);
        }

        public void StartProcess(ProcessStartInfo startInfo)
        {
            Process.Start(startInfo).Dispose();
        }
    }

    /// <summary>Hands out the process services.</summary>
    public class ServicesFactory
    {
        private static readonly ServicesFactory _instance = new ServicesFactory();
        private readonly IManagedProcessService _managedProcessService = new ManagedProcessService();

        public static ServicesFactory Instance()
        {
            return _instance;
        }

        public IManagedProcessService GetManagedProcessService()
        {
            return _managedProcessService;
        }
    }
}
