using System.Runtime.CompilerServices;

namespace Basic.Device.Doorphone
{
    /// <summary>
    /// Действия пользователя
    /// </summary>
    public enum DoorphoneUserAction
    {
        /// <summary>
        /// Звонок принят
        /// </summary>
        CallAccepted = 1001,
        /// <summary>
        /// Дверь открыта
        /// </summary>
        DoorUnlocked = 1002,
        /// <summary>
        /// Звонок отклонен
        /// </summary>
        CallDeclined = 1003,
        /// <summary>
        /// Звонок завершен
        /// </summary>
        CallFinished = 1004,
    }
}
