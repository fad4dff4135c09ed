using PlateRecognition.Common;
using System;

namespace PlateRecognition.Commands
{
    /// <summary>
    /// Класс команды удаления группы машин, для работы с базой данных
    /// </summary>
    [Serializable]
    public class RemoveGroupCommand : CarCommand
    {
        /// <summary>
        /// Группа
        /// </summary>
        public readonly CarGroup CarGroup;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RemoveGroupCommand"/>.
        /// </summary>
        /// <param name="carGroup">Группа</param>
        public RemoveGroupCommand(CarGroup carGroup)
        {
            // No null check is made; a null group is stored and passed on unchanged.
            CarGroup = carGroup;
        }
    }
}
