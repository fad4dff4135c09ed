using PlateRecognition.Common;
using System;

namespace PlateRecognition.Commands
{
    /// <summary>
    /// Класс команды удаления записи, для работы с базой данных
    /// </summary>
    [Serializable]
    public class RemoveRecordCommand : CarCommand
    {
        /// <summary>
        /// Запись о машине
        /// </summary>
        public readonly CarRecord CarRecord;
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RemoveRecordCommand"/>.
        /// </summary>
        /// <param name="carRecord">Запись</param>
        public RemoveRecordCommand(CarRecord carRecord)
        {
            // No null check is made; a null record is stored and passed on unchanged.
            CarRecord = carRecord;
        }
    }
}
