/*
 * Turns a ProcessUnitStage value into display text taken from the current locale. Each string is
 * looked up under the scope Recar2.Core.ProcessUnitStage combined with the stage name. Locales
 * from this assembly are loaded once, in the static constructor, before the first lookup.
 */
#region Using Directives


using JetBrains.Annotations;

using Dalledor.Diagnostics.Logs;
using Dalledor.Localization;

using Recar2.Algorithms;
using Recar2.Models;

#endregion

namespace Recar2.Core
{
    public static class ProcessUnitStageExtensions
    {
        #region Локализация

        private static LocalizationScope LocalizationScope { get; }

        static ProcessUnitStageExtensions()
        {
            LocalizationScope = new LocalizationScope("Recar2.Core.ProcessUnitStage");
            Locales.LoadFromAssembly(typeof(ProcessUnitStageExtensions).Assembly);
        }
        private static string GetLocalizedString(string stringId)
        {
            // The resource key combines the scope with the stage name and is resolved in whatever
            // locale is current at call time, so the text follows locale changes.
            return Locale.Current.GetString(LocalizationScope + stringId);
        }

        public static string ToLocalizedString(this ProcessUnitStage state)
        {
            switch (state)
            {
                case ProcessUnitStage.NotActive:
                    return GetLocalizedString("NotActive");
                case ProcessUnitStage.NoMotion:
                    return GetLocalizedString("NoMotion");
                case ProcessUnitStage.Motion:
                    return GetLocalizedString("Motion");
                case ProcessUnitStage.Locate:
                    return GetLocalizedString("Locate");
                case ProcessUnitStage.Recognition:
                    return GetLocalizedString("Recognition");
                case ProcessUnitStage.Decision:
                    return GetLocalizedString("Decision");
                case ProcessUnitStage.Unknown:
                    return GetLocalizedString("Unknown");
                // Values outside the listed stages fall back to the same text as Unknown.
                default:
                    return GetLocalizedString("Unknown");
            }
        }

        #endregion
    }
}
