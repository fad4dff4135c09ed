using System;

/// <summary>
/// Both bounds are given as DateTime values.
/// </summary>
internal interface IFrameInterval
    { // Свойства
        DateTime StartTime { get; } // Начало блока
        DateTime EndTime { get; } // Конец блока
    }
