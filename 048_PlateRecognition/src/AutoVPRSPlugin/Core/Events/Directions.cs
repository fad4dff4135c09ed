using System.ComponentModel;

namespace AutoVPRSPlugin.Core.Events
{
    /// <summary>
    /// Направление проезда
    /// </summary>
    public enum Directions
    {
        /// <summary>
        /// В сторону тылового
        /// </summary>
        [Description("AutoVPRSPlugin.Enums.In")]
        In = 1,

        /// <summary>
        /// В сторону фронтового
        /// </summary>
        [Description("AutoVPRSPlugin.Enums.Out")]
        Out = -1,

        /// <summary>
        /// Не определено
        /// </summary>
        [Description("AutoVPRSPlugin.Enums.Unknown")]
        Unknown = 0
    }
}
