using System;

/// <summary>
/// Перечисление типов устройств
/// </summary>
[Flags]
public enum DeviceStorageType
{
    /// <summary>
    /// Устройство типа SD
    /// </summary>
    SD = 1,

    /// <summary>
    /// Устройство является DVR-шной
    /// </summary>
    DVR = 2,

    // The camera editors' names (the archive tab tests the DVR first, as the older editor does).
    Mc = DVR,
    Sd = SD
}
