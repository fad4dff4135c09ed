using System;
using System.Runtime.CompilerServices;

namespace Basic.Device.Alarm
{
    /// <summary>
    /// Типы событий тревоги
    /// </summary>
    [Flags]
    public enum AlarmType
    {
        /// <summary>
        /// Нет тревоги
        /// </summary>
        Empty = 0,
        /// <summary>
        /// Неизвестная ошибка
        /// </summary>
        Undefined = 1,
        /// <summary>
        /// Срабатывание детектора движения
        /// </summary>
        MotionDetection = 2,
        /// <summary>
        /// Обнаружен сигнал на входе
        /// </summary>
        DigitalInput = 4,
        /// <summary>
        /// Неисправность выхода
        /// </summary>
        DigitalOutput = 8,
    }
}
