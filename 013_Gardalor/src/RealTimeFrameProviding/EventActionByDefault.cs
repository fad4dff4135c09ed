using System;
using Gardalor.Events;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Базовый класс атрибутов для событий, указывающих на</br>
    /// действия, которые должны быть выполнены по происшествию данного события.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public abstract class EventActionByDefault : Attribute
    {
        /// <summary>
        /// Запрещаем создание экземпляров напрямую
        /// </summary>
        protected EventActionByDefault()
        {
        }
    }

    /// <summary>
    /// Атрибут, добавляющий информацию об этом событие в лог
    /// звонков домофона по-умолчанию.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EventAddToDoorphoneLogByDefault : EventActionByDefault
    { }


    /// <summary>
    /// Атрибут, добавляющий <i>ИЛИ</i> устанавливающий запрещение записи для этого события по-умолчанию.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EventDisableRecordingByDefault : EventActionByDefault
    { }

    /// <summary>
    /// Атрибут, добавляющий <i>ИЛИ</i> устанавливающий разрешение записи для этого события по-умолчанию.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EventEnableRecordingByDefault : EventActionByDefault
    { }
}
