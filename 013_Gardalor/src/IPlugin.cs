using System;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.Action_;

namespace Gardalor
{
    /// <summary>
    /// Базовый интерфейс плагина.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// Идентификатор плагина.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Наименование плагина.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Производитель плагина.
        /// </summary>
        string Manufacturer { get; }

        /// <summary>
        /// Инициализация плагина.
        /// </summary>
        /// <param name="host">Сервис плагину.</param>
        void Initialize(IPluginHost host);
    }
}
