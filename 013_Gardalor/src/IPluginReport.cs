using System;
using System.Windows;

namespace Gardalor
{
    /// <summary>
    /// Объект, отвечающий за построение одного отчета. 
    /// </summary>
    public interface IPluginReport : IDisposable
    {
        /// <summary>
        /// Событие, возникающее при успешном завершении построения отчета.
        /// </summary>
        event Action SuccesCompleted;

        /// <summary>
        /// Событие, возникающее при неуспешном завершении построения отчета.
        /// </summary>
        event Action<string> ExeptionOccured;

        /// <summary>
        /// Данный метод должен возвратить графический элемент, который нужно
        /// показать для настроек запуска построения данного отчета.
        /// </summary>
        /// <returns></returns>
        FrameworkElement GetSettingsControl();

        /// <summary>
        /// Данный метод возвращает элемент, когда после запуска процесса построения данного
        /// отчета нужно визуализировать какие-либо данные (например, журнал или график).
        /// </summary>
        /// <returns></returns>
        FrameworkElement GetPresentationControl();

        /// <summary>
        /// Данный метод вызывается до начала построения отчета. Он иницализирует объект
        /// отчета <c>IPluginReport</c> необходимыми сервисными объектами
        /// </summary>
        /// <param name="pluginReportSettings"></param>
        void Initialize(IPluginReportSettings pluginReportSettings);

        /// <summary>
        /// Запуск построения отчета. Начать всю работу.
        /// </summary>
        void BuildReport();

        /// <summary>
        /// Отменить построение отчета.
        /// </summary>
        void CancelReportBuilding();
    }
}
