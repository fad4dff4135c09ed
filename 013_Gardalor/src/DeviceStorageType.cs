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
    DVR = 2
}
