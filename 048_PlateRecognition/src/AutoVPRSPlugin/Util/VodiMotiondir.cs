using System.Windows;
using AutoVPRSPlugin.Core.Events;
using PlateRecognition.Common;
using PlateRecognition.Common.Settings.AutoMarshal;
using Localization;

namespace AutoVPRSPlugin.Util
{
    #region Вспомогательные классы

    /// <summary>
    /// Классы для работы с ВОДИ
    /// </summary>
    public enum VodiMotiondir
    {
        /// <summary>
        /// Невалидное направление движения объекта
        /// </summary>
        VodiK_INVAL_MDIR = -1,

        /// <summary>
        /// Вектор движения не определен
        /// </summary>
        VodiK_NULL_MDIR = 0,

        /// <summary>
        /// Неопределенное направление движения объекта
        /// </summary>
        VodiK_UNK_MDIR = 2,

        /// <summary>
        /// На север
        /// </summary>
        VodiK_NORTH_MDIR = 3,

        /// <summary>
        /// На северо-восток
        /// </summary>
        VodiK_NORTH_EAST_MDIR = 4,

        /// <summary>
        /// На восток
        /// </summary>
        VodiK_EAST_MDIR = 5,

        /// <summary>
        /// На юго-восток
        /// </summary>
        VodiK_SOUTH_EAST_MDIR = 6,

        /// <summary>
        /// На юг
        /// </summary>
        VodiK_SOUTH_MDIR = 7,

        /// <summary>
        /// На юго-запад
        /// </summary>
        VodiK_SOUTH_WEST_MDIR = 8,

        /// <summary>
        /// На запад
        /// </summary>
        VodiK_WEST_MDIR = 9,

        /// <summary>
        /// На северо-запад
        /// </summary>
        VodiK_NORTH_WEST_MDIR = 10,

        /// <summary>
        /// Общее количество типов определенных для <see cref="VodiMotiondir"/>
        /// </summary>
        VodiK_QWERTY_MDIR = 11,

        // Names of the AutoMarshal Light analyst (046), written against another version of this enum: what they
        // meant is not known here, so no setting of the client takes them.
        IfteIbeh,
        UtryIaih
    }
    #endregion
}
