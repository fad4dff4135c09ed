using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Базовый класс для передачи параметров мойки в команду "Выполнить мойку".
    /// </summary>
    [Serializable]
    public abstract class WasherParameters
    {

    }
}
