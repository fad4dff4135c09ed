using PlateRecognition.Common;
using System;

namespace PlateRecognition.Commands
{
    /// <summary>
    /// Класс команды получения записей, для работы с базой данных
    /// </summary>
    [Serializable]
    public class GetRecordsComand : CarCommand
    {
    }

    /// <summary>
    /// Класс ответа команды получения записей, для работы с базой данных
    /// </summary>
    [Serializable]
    public class GetRecordsComandResult: CarCommandResult
    {
        /// <summary>
        /// Найденные записи
        /// </summary>          
        public readonly CarRecord[] Records;
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="GetRecordsComandResult"/>.
        /// </summary>
        /// <param name="records">Найденные записи</param>
        /// <param name="isCommandFail">Провал выполнения команды</param>
        /// <param name="isModuleLoadingFail">Провал инициализации дочернего контрола</param>
        public GetRecordsComandResult(CarRecord[] records, bool isCommandFail = false, bool isModuleLoadingFail = false)
            : base(isCommandFail, isModuleLoadingFail)
        {
            // Results must carry an array even when the command fails; pass an empty array instead
            // of null.
            if (records == null)
            {
                throw new ArgumentNullException("records");
            }
            Records = records;            
        }
    }
}
