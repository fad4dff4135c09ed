using System;

namespace PlateRecognition.Commands
{
    /// <summary>
    /// Абстрактный класс команд работы с базой
    /// </summary>
    [Serializable]
    public abstract class CarCommand
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CarCommand"/>.
        /// </summary>
        protected CarCommand() { }
    }

    /// <summary>
    /// Абстрактный класс ответов команд работы с базой
    /// </summary>
    [Serializable]
    public class CarCommandResult
    {
        /// <summary>
        /// Провал инициализации дочернего контрола
        /// </summary>          
        public readonly bool IsModuleLoadingFail;

        /// <summary>
        /// Провал выполнения команды
        /// </summary>              
        public readonly bool IsCommandFail;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CarCommandResult"/>.
        /// </summary>
        /// <param name="isCommandFail">Провал выполнения команды</param>
        /// <param name="isModuleLoadingFail">Провал инициализации дочернего контрола</param>
        public CarCommandResult(bool isCommandFail = false, bool isModuleLoadingFail = false)
        {
            // Both flags default to false, so a result built with no arguments means success. The
            // two flags are independent and can both be set.
            IsCommandFail = isCommandFail;
            IsModuleLoadingFail = isModuleLoadingFail;
        }
    }
}
