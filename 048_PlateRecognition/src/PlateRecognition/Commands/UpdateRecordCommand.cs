using PlateRecognition.Common;
using System;

namespace PlateRecognition.Commands
{
    /// <summary>
    /// Класс команды обновления записи о машине
    /// </summary>
    [Serializable]
    public class UpdateRecordCommand : CarCommand
    {
        /// <summary>
        /// Запись о машине
        /// </summary>
        public readonly CarRecord CarRecord;
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="UpdateRecordCommand"/>.
        /// </summary>
        /// <param name="carRecord">Запись</param>
        public UpdateRecordCommand(CarRecord carRecord)
        {
            // No null check is made; a null record is stored and passed on unchanged.
            CarRecord = carRecord;
        }
    }
}
