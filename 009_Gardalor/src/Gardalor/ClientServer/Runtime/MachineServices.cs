using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Gardalor;
using Gardalor.ClientServer;

/// <summary>The drives of the server machine: their list, and formatting one (Windows' format, NTFS, quick).</summary>
public class DiskDriveService
{
    public List<DriveHardware> GetHardwares()
    {
        // The drive of the system's folder (on Linux, where there is none, the root).
        string systemRoot = string.IsNullOrEmpty(Environment.SystemDirectory) ? "/" : Path.GetPathRoot(Environment.SystemDirectory);
        return DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed).Select(d =>
        {
            // A logical drive is listed as one drive with its one partition.
            var info = new DriveHardware
            {
                Name = d.Name,
                IsReady = d.IsReady,
                Partitions = new List<DrivePartition> { new DrivePartition { Mountpoint = d.Name, IsBoot = string.Equals(d.Name, systemRoot, StringComparison.OrdinalIgnoreCase) } }
            };
            if (d.IsReady)
            {
                info.Format = d.DriveFormat;
                info.Description = d.VolumeLabel;
                info.TotalSize = d.TotalSize;
                info.AvailableFreeSpace = d.AvailableFreeSpace;
            }
            return info;
        }).ToList();
    }

    public void FormatDrive(string driveName)
    {
        if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            throw new PlatformNotSupportedException("Drives are formatted on Windows only");
        string drive = driveName.TrimEnd('\\');
        SystemCommands.Run("format.com", drive + " /FS:NTFS /Q /Y");
    }
}

namespace Gardalor.ClientServer
{
    /// <summary>Sets the server machine's configuration: its network adapters (Windows' netsh).</summary>
    public class SystemConfigurationService
    {
        public void SetNetworkAdapter(string serviceName, string macAddress, bool isDhcpEnabled, string[] ipAddresses, string[] subnets,
            string[] gateways, string[] dnsServers)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                throw new PlatformNotSupportedException("Network adapters are set on Windows only");
            string name = FindAdapterName(serviceName, macAddress);
            if (isDhcpEnabled)
            {
                SystemCommands.Run("netsh", $"interface ip set address name=\"{name}\" source=dhcp");
                SystemCommands.Run("netsh", $"interface ip set dns name=\"{name}\" source=dhcp");
                return;
            }
            if (ipAddresses == null || ipAddresses.Length == 0 || subnets == null || subnets.Length == 0)
                throw new ArgumentException("A static address needs an address and its subnet mask");
            string gateway = gateways != null && gateways.Length > 0 ? " " + gateways[0] : string.Empty;
            SystemCommands.Run("netsh", $"interface ip set address name=\"{name}\" source=static {ipAddresses[0]} {subnets[0]}{gateway}");
            for (int i = 1; i < ipAddresses.Length && i < subnets.Length; i++)
                SystemCommands.Run("netsh", $"interface ip add address name=\"{name}\" {ipAddresses[i]} {subnets[i]}");
            var dns = dnsServers ?? new string[0];
            SystemCommands.Run("netsh", dns.Length == 0 ? $"interface ip set dns name=\"{name}\" source=static none"
                : $"interface ip set dns name=\"{name}\" source=static {dns[0]}");
            for (int i = 1; i < dns.Length; i++)
                SystemCommands.Run("netsh", $"interface ip add dns name=\"{name}\" {dns[i]} index={i + 1}");
        }

        /// <summary>The name of the adapter with the MAC address, else the given name.</summary>
        private static string FindAdapterName(string serviceName, string macAddress)
        {
            string mac = (macAddress ?? string.Empty).Replace(":", string.Empty).Replace("-", string.Empty);
            var adapter = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => mac.Length > 0 && string.Equals(n.GetPhysicalAddress().ToString(), mac, StringComparison.OrdinalIgnoreCase));
            return adapter != null ? adapter.Name : serviceName;
        }
    }
}

internal static class SystemCommands
{
    /// <summary>Runs the command and waits for it; throws with its output when it fails.</summary>
    public static void Run(string fileName, string arguments)
    {
        var info = new ProcessStartInfo(fileName, arguments)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        using (var process = Process.Start(info))
        {
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new GardalorException(fileName + " " + arguments + " failed (" + process.ExitCode + "): " + output);
        }
    }
}
