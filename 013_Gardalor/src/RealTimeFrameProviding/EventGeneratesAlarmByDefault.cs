using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Атрибут, добавляющий или устанавливающий генерацию сигнала по-умолчанию.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EventGeneratesAlarmByDefault : EventActionByDefault
    { }
}
