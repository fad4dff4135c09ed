using PlateRecognition.Common;
using System;

namespace PlateRecognition.Commands
{
    /// <summary>
    /// Класс команды добавления записи, для работы с базой данных
    /// </summary>
    [Serializable]
    public class AddRecordCommand : CarCommand
    {
        /// <summary>
        /// Запись, занесенная в базу
        /// </summary>
        public readonly CarRecord CarRecord;
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AddRecordCommand"/>.
        /// </summary>
        /// <param name="carRecord">Запись</param>
        public AddRecordCommand(CarRecord carRecord)
        {
            // No null check is made; a null record is stored and passed on unchanged.
            CarRecord = carRecord;
        }
    }
}
