using System;
using System.Collections.Generic;

namespace Configurator
{
    /// <summary>
    /// The device groups that the licence limits the cameras to (a group and its device types). No licence that the
    /// configurator reads names such groups: the list stays empty, and a new camera gets no device preset.
    /// </summary>
    internal class LicenseProvider
    {
        private static readonly LicenseProvider Current = new LicenseProvider();

        public static LicenseProvider Instance()
        {
            return Current;
        }

        public Dictionary<Guid, List<Guid>> AllowedDevices { get; } = new Dictionary<Guid, List<Guid>>();
    }
}
