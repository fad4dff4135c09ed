/*
 * Plugin-wide static state; AppInfo and Logger are used unchecked elsewhere, so they must be
 * assigned before other code runs.
 */
using Gardalor;
using System;
using System.Collections.Generic;

namespace PlateRecognition.Common
{
    /// <summary>
    /// Хранилище глобальных переменных плагина
    /// </summary>
    public static class PlateRecognitionCommon
    {
        /// <summary>
        /// Builds a new list on every read, so a caller may change it freely.
        /// </summary>
        public static List<Guid> RecognitionEnginesIds =>
            new List<Guid> { new Guid("b102c212-4e53-3ba0-83a3-e761274bcba9") ,new Guid("5E779E1C-6AC9-4561-A004-1F4B11760B31")};

        #region Поля 
        public static IPluginAppInfo AppInfo;
        public static IMcLogger Logger;
        #endregion
    }
}
