using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Информация о порте для сетевого подключения.
    /// </summary>
    [Serializable]
    public class ExternalNetworkPortInfo
    {
        /// <summary>
        /// Значение порта.
        /// </summary>
        public int PortValue { get; private set; }

        /// <summary>
        /// Указывает, определён ли порт в одном из клиентских отправленых сообщений.
        /// </summary>
        public bool IsExternallyDefined { get; private set; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="portValue">Значение порта.</param>
        /// <param name="isExternallyDefined">Указывает, определён ли порт в одном из
        /// клиентских отправленных сообщений.</param>
        public ExternalNetworkPortInfo(int portValue, bool isExternallyDefined)
        {
            PortValue = portValue;
            IsExternallyDefined = isExternallyDefined;
        }

        /// <summary>
        /// Example: port 554 defined externally gives "PortValue: 554 External: True".
        /// </summary>
        public override string ToString()
        {
            return String.Format("PortValue: {0} External: {1}", PortValue, IsExternallyDefined);
        }
    }
}
