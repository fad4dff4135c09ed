using System;
using System.Net;
using Gardalor.IpDevices.Discovery;

namespace Configurator.CamDiscovery.DiscoveryProcessing
{
    /// <summary>
    /// Binds one verificator to the model identity and credentials of the kit that supplied it.
    /// </summary>
    public class VerificatorWrapper
    {
        #region Vars
        /// <summary>
        /// Priority within the kit: lower values are preferred when verification levels are equal.
        /// </summary>
        public int Index { get; set; }

		public Type FinderType { get; private set; }
        public IDeviceVerificator Verificator { get; private set; }
        public string McBrandName { get; private set; }
        public Guid McModelGuid { get; private set; }
        public NetworkCredential AuthenticationInformation { get; private set; }
        #endregion

        #region Ctor
        
        /// <summary>
        /// Конструктор объекта обертки верификации
        /// </summary>
        /// <param name="finderType">Тип сканнера</param>
        /// <param name="verificator">верификатор</param>
        /// <param name="discoveryInfo">Авторизационная информация о камере</param>
        /// <param name="brandName">Название бренда</param>
        /// <param name="modelGuid">Модель</param>
        /// <param name="priorityIndex">Приоритет верификатора. по умолчанию индекс сканера</param>
        public VerificatorWrapper(Type finderType, IDeviceVerificator verificator, NetworkCredential discoveryInfo, string brandName, Guid modelGuid, int priorityIndex)
        {
            Index = priorityIndex;
            FinderType = finderType;
            Verificator = verificator;
            McBrandName = brandName;
            McModelGuid = modelGuid;
            AuthenticationInformation = discoveryInfo;
        }
        #endregion
    }
}
