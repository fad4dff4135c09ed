using PlateRecognition.Common;
using System;

namespace PlateRecognition.Commands
{
    /// <summary>
    /// Класс команды получения групп, для работы с базой данных
    /// </summary>
    [Serializable]
    public class GetGroupsCommand : CarCommand
    {      
    }

    /// <summary>
    /// Класс ответа команды получения групп, для работы с базой данных
    /// </summary>
    [Serializable]
    public class GetGroupsCommandResult : CarCommandResult
    {
        /// <summary>
        /// Группы машин
        /// </summary> 
        public readonly CarGroup[] Groups;
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="GetGroupsCommandResult"/>.
        /// </summary>
        /// <param name="groups">Группы машин</param>
        /// <param name="isCommandFail">Провал выполнения команды</param>
        /// <param name="isModuleLoadingFail">Провал инициализации дочернего контрола</param>
        public GetGroupsCommandResult(CarGroup[] groups, bool isCommandFail = false, bool isModuleLoadingFail = false)
            :base(isCommandFail, isModuleLoadingFail)
        {
            // Results must carry an array even when the command fails; pass an empty array instead
            // of null.
            if(groups == null)
            {
                throw new ArgumentNullException("groups");
            }
            Groups = groups;
        }
    }
}
