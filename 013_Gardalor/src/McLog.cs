using System;

namespace Gardalor
{
    /// <summary>
    /// Логгер системы
    /// </summary>
    public interface IMcLogMgr
    {
        /// <summary>
        /// Информационное сообщение
        /// </summary>
        /// <param name="info"></param>
        void LogInfo(string info);

        /// <summary>
        /// Исключение
        /// </summary>
        /// <param name="e"></param>
        /// <param name="info"></param>
        void LogException(Exception e, string info);

        /// <summary>
        /// Ошибка
        /// </summary>
        /// <param name="info"></param>
        void LogError(string info);

        /// <summary>
        /// Отладочное сообщение
        /// </summary>
        /// <param name="info"></param>
        void LogDebug(string info);

        /// <summary>
        /// Отладочное сообщение об исключении
        /// </summary>
        /// <param name="info"></param>
        [Obsolete("LogDebugException is deprecated in 22.08.2013")]
        void LogDebugException(string info);

        /// <summary>
        /// Отладочное сообщение об исключении
        /// </summary>
        /// <param name="e"></param>
        /// <param name="info"></param>
        void LogDebugException(Exception e, string info);

        /// <summary>
        /// Создание логгера с указанной маской
        /// </summary>
        void CreateLogger(string name, string pattern);

        /// <summary>
        /// Создание логгера с маской по умолчанию
        /// </summary>
        void CreateLogger(string name);

        /// <summary>
        /// Получение логгера по имени
        /// </summary>
        IMcLogger GetLogger(string name);
    }

    /// <summary>
    /// Интерфейс логгера для плагинов
    /// </summary>
    public interface IMcLogger
    {
        /// <summary>
        /// Имя логгера
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Информационное сообщение
        /// </summary>
        void LogInfo(string info);

        /// <summary>
        /// Ошибка
        /// </summary>
        void LogError(string info);

        /// <summary>
        /// Исключение
        /// </summary>
        void LogException(Exception e, string info);

        /// <summary>
        /// Отладочное сообщение
        /// </summary>
        /// <param name="info"></param>
        void LogDebug(string info);

        /// <summary>
        /// Комбинированное сообщение - debug + exception
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="info"></param>
        void LogDebugException(Exception ex, string info);

        /// <summary>
        /// Комбинированное сообщение - info + exception
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="info"></param>
        void LogInfoException(Exception ex, string info);
    }
}
