using PlateRecognition.Common;
using System;

namespace PlateRecognition.Commands
{
    /// <summary>
    /// Класс команды добавления группы, для работы с базой данных
    /// </summary>
    [Serializable]
    public class AddGroupCommand : CarCommand
    {
        /// <summary>
        /// Группа машин
        /// </summary>
        public readonly CarGroup CarGroup;
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AddGroupCommand"/>.
        /// </summary>
        /// <param name="carGroup">Группа машин</param>
        public AddGroupCommand(CarGroup carGroup)
        {
            // No null check, unlike the result classes; a null group is passed on as is.
            CarGroup = carGroup;
        }
    }
}
