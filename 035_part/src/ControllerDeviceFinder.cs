using System;
using System.Collections.Generic;
using System.Management;
using System.Threading.Tasks;
using Gardalor.InputControllers;
using InputControllers.Microdigital.PelcoD;


[System.Runtime.InteropServices.Guid("C15D642E-2494-4063-9C7D-1B9D7150DD15")]
internal class ControllerDeviceFinder: IInputControllerService
{
    #region Fields

    private const int DevicesSearchTimeoutInMs = 2000;

    private readonly ManagementObjectSearcher _osSerial = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM MSSerial_PortName");
    private readonly ManagementObjectSearcher _osPnpEntity = new ManagementObjectSearcher();

    #endregion Fields

    #region Public methods

    public async Task<IEnumerable<IInputController>> FindDevicesAsync(bool isRunningOnMainMonitor = true)
    {
        // This should be done only in screen that runs on main monitor
        // in order to avoid multiple searches (e.g. Proxy as well as
        // LiveCameraForm would fire this event at the same time 
        // and the same process would be served by 2 searches in the 
        // pool, which is really ugly
        if (!isRunningOnMainMonitor)
            return null;

        // When the caller is not an administrator, the search is skipped and null is returned.
        // Callers must handle null as well as an empty result.
        if (!IsCurrentUserInAdminRole())
            return null;

        var task = Task.Factory.StartNew(() => FindDevicesSync(), TaskCreationOptions.LongRunning);
        // The search runs for at most 2000 ms. On timeout, null is returned and the long-running
        // WMI task keeps running with its result thrown away.
        var finishedTask = await Task.WhenAny(task, Task.Delay(DevicesSearchTimeoutInMs));
        if (!ReferenceEquals(finishedTask, task))
            return null;

        return await task;
    }

    #endregion Public methods

    #region Private methods

    private static bool IsCurrentUserInAdminRole()
    {
        bool isAdmin = false;
        try
        {
            // Any failure to read the current identity or role is treated as not being an
            // administrator.
            using (var identity = System.Security.Principal.WindowsIdentity.GetCurrent())
            {
                var principal = new System.Security.Principal.WindowsPrincipal(identity);

                isAdmin = principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
        }
        catch (Exception ex)
        {
            LogHub.Logger.LogException(ex, "Error while checking admin privileges. Assuming it's not an admin");
        }

        return isAdmin;
    }

    private IEnumerable<IInputController> FindDevicesSync()
    {
        try
        {
            // Get only serial ports                
            var searchResults = _osSerial.Get();

            List<IInputController> results = null;
            foreach (ManagementBaseObject result in searchResults)
            {
                string caption = result["InstanceName"].ToString();
                // Only ports whose WMI instance name starts with "FTDIBUS" are treated as
                // keyboards. Each one is opened at 2400 baud.
                if (caption.StartsWith("FTDIBUS"))
                {
                    var portName = result["PortName"].ToString();

                    var wtxController = new ComPortConfig();
                    wtxController.Initialize(portName, 2400);

                    var id = GetNameGuid((portName));
                    var input = new PelcoDController(id, wtxController);

                    // The list is created only when the first match is found. Both "no ports" and
                    // "search failed" give null, not an empty list.
                    if (results == null)
                        results = new List<IInputController>();
                    results.Add(input);
                }
            }

            return results;
        }
        catch (Exception ex)
        {
            LogHub.Logger.LogException(ex, "Error while searching microdigital controllers");
        }

        return null;
    }
    
    /// <summary>
    /// This trick is used to grab a guid
    /// of specified device (in this case - COM port)
    /// by name, so we can use its name
    /// in order to get particular serial port
    /// in our controller
    /// </summary>
    private Guid GetNameGuid(string deviceName)
    {
        // Backslashes and single quotes are escaped because the name is placed inside a quoted WQL
        // LIKE pattern. A name such as "COM3" becomes the pattern '%COM3%'.
        var escapedName = (deviceName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
        var query = string.Format(@"SELECT * FROM Win32_PnPEntity WHERE Caption LIKE '%{0}%'", escapedName);
        _osPnpEntity.Query = new ObjectQuery(query);

        // An id hashed from the PNPDeviceID of the first matching PnP entity is used. When nothing matches, a new
        // random GUID is returned, so the id is not stable between searches.
        foreach (ManagementBaseObject result in _osPnpEntity.Get())
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(result["PNPDeviceID"].ToString())));
        }

        return Guid.NewGuid();
    }

    #endregion Private methods
}
