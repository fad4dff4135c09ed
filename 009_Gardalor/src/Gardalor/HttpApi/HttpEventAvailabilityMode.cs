using System;

namespace Gardalor.HttpApi
{
    /// <summary>
    /// Возможные режимы доступности событий.
    /// </summary>
    [Serializable]
    [Flags]
    public enum HttpEventAvailabilityMode { Undefined = 0x0, RealTime = 0x1, SpecialArchive = 0x2}
}
