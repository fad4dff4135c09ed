using Localization.Strings.AutoVPRSPlugin;
using System;

namespace PlateRecognition.Commands
{
    /// <summary>
    /// Клас команды принудительного открытия шлагбаума
    /// </summary>
    [Serializable]
    public class ManualOpenBarrierCommand : CarCommand
    {
        #region Поля

        /// <summary>
        /// Причина принудительного срабатывания шлагбаума
        /// </summary>
        public String Reasone;

        #endregion

        /// <summary>
        /// Класс принудительного открытия шлагбаума
        /// </summary>                
        public ManualOpenBarrierCommand()
        {
            // The reason is taken from the localized message when the command is created, so it
            // follows the language active at that moment. Callers may overwrite it afterwards.
            Reasone = Messages.OpenBarrier;
        }
    }

    /// <summary>
    /// Клас команды принудительного закрытия шлагбаума
    /// </summary>
    [Serializable]
    public class ManualCloseBarrierCommand : CarCommand
    {
        #region Поля

        /// <summary>
        /// Причина принудительного срабатывания шлагбаума
        /// </summary>
        public String Reasone;

        #endregion

        /// <summary>
        /// Класс принудительного закрытия шлагбаума
        /// </summary>                
        public ManualCloseBarrierCommand()
        {
            // Filled from the localized close message at creation time; the public field can be
            // replaced with a different reason afterwards.
            Reasone = Messages.CloseBarrier;
        }
    }
}
