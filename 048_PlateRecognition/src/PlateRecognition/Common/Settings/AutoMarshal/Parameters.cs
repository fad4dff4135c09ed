using Localization;
using System.Collections.Generic;
using PlateRecognition.Common.CountryParsing;
using System.Linq;
using System;
using System.Windows;

namespace PlateRecognition.Common.Settings.AutoMarshal
{   
    #region CommonParameters

    /// <summary>
    /// Параметры, необходимые для функционирования ядра
    /// </summary>    
    [Serializable]
    public class CommonCoreParameters
    {
        /// <summary>
        /// Конструктор класса <see cref="CommonCoreParameters"/>
        /// </summary>
        /// <param name="modulInfo">Информация о плагине</param>
        /// <param name="isRoadMode">Построение только треков?</param>
        /// <param name="moduleState">Состояние модуля</param>
        public CommonCoreParameters(string modulInfo, bool? isRoadMode, ModuleState moduleState)
        {
            // The module info and road-mode flag are fixed here, since their properties have no
            // setters; only ModuleState and AvailableCountries can change afterwards.
            _moduleInfo = modulInfo;
            _isRoadMode = isRoadMode;
            _moduleState = moduleState;
            // Starts as an empty map so AvailiableCountriesIds returns an empty list rather than
            // throwing before any countries are loaded.
            AvailableCountries = new Dictionary<Country, Dictionary<string, Stencil>>();
        }

        /// <summary>
        /// Состояние модуля
        /// </summary>
        private ModuleState _moduleState;
        /// <summary>
        /// Состояние модуля
        /// </summary>
        public ModuleState ModuleState
        {
            set
            {
                _moduleState = value;
            }
            get
            {
                return _moduleState;
            }
        }
        /// <summary>
        /// Информация о модуле
        /// </summary>
        private readonly string _moduleInfo;

        /// <summary>
        /// Информация о модуле
        /// </summary>
        public string ModuleInfo
        {
            get
            {
                return _moduleInfo;
            }
        }
        /// <summary>
        /// Построение только треков?
        /// </summary>
        private readonly bool? _isRoadMode;
        /// <summary>
        /// Построение только треков?
        /// </summary>
        public bool? IsRoadMode
        {
            get
            {
                return _isRoadMode;
            }
        }

        /// <summary>
        /// Все доступные страны и их трафареты
        /// </summary>
        private Dictionary<Country, Dictionary<string, Stencil>> _availableCountries;

        /// <summary>
        /// Все доступные страны и их трафареты
        /// </summary>        
        public Dictionary<Country, Dictionary<string, Stencil>> AvailableCountries
        {
            get
            {
                return _availableCountries;
            }
            // Replaces the whole map; a null value here makes AvailiableCountriesIds throw on its
            // next read.
            set
            {
                _availableCountries = value;
            }
        }

        /// <summary>
        /// Доступные страны распознавания
        /// </summary>
        public List<string> AvailiableCountriesIds
        {
            get
            {
                // Builds a new list on every read, so changes to the returned list do not reach
                // the dictionary; it throws if AvailableCountries has been set to null.
                return _availableCountries.Keys.Select(country => country.Id).ToList();
            }
        }
    }

    #endregion
}

namespace PlateRecognition.Common.Settings.AutoMarshal
{
    /// <summary>
    /// Параметры, настройки ядра
    /// </summary>
    [Serializable]
    public class ServerCoreSettings
    {
        /// <summary>
        /// Конструктор класса <see cref="ServerCoreSettings"/>
        /// </summary>
        /// <param name="coreParameters">Общие и системные параметры модуля</param>
        /// <param name="channelDefaultSettings">Канальные настройки модуля</param>
        public ServerCoreSettings(CommonCoreParameters coreParameters, AutoMarshalChannelSettings channelDefaultSettings)
        {
            // Both references are kept as passed, without a copy, so later changes to the core
            // parameters object show through CoreParameters.
            this._coreParameters = coreParameters;
            _channelDefaultSettings = channelDefaultSettings;
        }

        /// <summary>
        /// Общие и системные параметры модуля
        /// </summary>
        private readonly CommonCoreParameters _coreParameters;
        /// <summary>
        /// Общие и системные параметры модуля
        /// </summary>
        public CommonCoreParameters CoreParameters
        {
            get
            {
                return _coreParameters;
            }
        }

        /// <summary>
        /// Индивидуальные настройки канала модуля (по умолчанию)
        /// </summary>
        private readonly AutoMarshalChannelSettings _channelDefaultSettings;
        /// <summary>
        /// Индивидуальные настройки канала модуля (по умолчанию) - на сервере
        /// </summary>
        public AutoMarshalChannelSettings ChannelDefaultSettings
        {
            get
            {
                return _channelDefaultSettings;
            }
        }
    }
}
