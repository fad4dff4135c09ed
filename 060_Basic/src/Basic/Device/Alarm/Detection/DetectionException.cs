/*
 * Application exception for detection failures. The protected constructor lets [Serializable]
 * rebuild it from SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Basic.Device.Alarm.Detection
{
    /// <summary>
    /// Ошибка работы детекции
    /// </summary>
    [Serializable]
    public class DetectionException : ApplicationException
    {
        public DetectionException(string message) : base(message) { }

        public DetectionException(string message, Exception inner) : base(message, inner) { }

        protected DetectionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
