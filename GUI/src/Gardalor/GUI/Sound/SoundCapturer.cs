using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Gardalor.GUI.Sound
{
    /// <summary>A sound capture device of this computer (the microphone that the camera's sound output test sends).</summary>
    public class DeviceDescription
    {
        public DeviceDescription(Guid driverGuid, string description, string module)
        {
            DriverGuid = driverGuid;
            Description = description;
            Module = module;
        }

        public Guid DriverGuid { get; }

        public string Description { get; }

        public string Module { get; }
    }

    /// <summary>The computer's sound capture devices, as DirectSound enumerates them (none where DirectSound is absent).</summary>
    public static class SoundCapturer
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate bool DsEnumCallback(IntPtr guid, string description, string module, IntPtr context);

        [DllImport("dsound.dll", EntryPoint = "DirectSoundCaptureEnumerateW", CharSet = CharSet.Unicode)]
        private static extern int DirectSoundCaptureEnumerate(DsEnumCallback callback, IntPtr context);

        public static IEnumerable<DeviceDescription> GetAvailableDevices()
        {
            var devices = new List<DeviceDescription>();
            DsEnumCallback callback = (guid, description, module, context) =>
            {
                // The first entry (no guid) is the system's default capture device.
                var id = guid == IntPtr.Zero ? Guid.Empty : (Guid)Marshal.PtrToStructure(guid, typeof(Guid));
                devices.Add(new DeviceDescription(id, description, module));
                return true;
            };
            try
            {
                DirectSoundCaptureEnumerate(callback, IntPtr.Zero);
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
            GC.KeepAlive(callback);
            return devices;
        }
    }
}
