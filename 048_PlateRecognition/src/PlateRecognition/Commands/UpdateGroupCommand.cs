using PlateRecognition.Common;
using System;

namespace PlateRecognition.Commands
{
    /// <summary>
    /// Класс команды обновления записи о группе машин
    /// </summary>
    [Serializable]
    public class UpdateGroupCommand : CarCommand
    {
        /// <summary>
        /// Группа машин
        /// </summary>
        public readonly CarGroup Group;
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="UpdateGroupCommand"/>.
        /// </summary>
        /// <param name="carGroup">Группы</param>
        public UpdateGroupCommand(CarGroup carGroup)
        {
            // No null check is made; a null group is stored and passed on unchanged.
            Group = carGroup;
        }
    }
}
