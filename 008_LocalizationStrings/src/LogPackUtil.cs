/*
 * Provides the log packing utility's strings as five nested static classes, each grouping keys of
 * the three-part form "LogPackUtil.<NestedClass>.<PropertyName>". Every property hands its literal
 * key to LocalizationManager.Instance.Translate when read and keeps no result, so the nested class
 * name forms the middle of the key. The groups share no state and can be read in any order.
 */
namespace Localization.Strings
{
    /// <summary>
    /// Has no properties of its own; all keys come from the nested classes Window1, PlotTypes,
    /// GraphVm, LogViewerWindowVm and Exceptions.
    /// </summary>
    public static class LogPackUtil
    {
        /// <summary>
        /// Window1
        /// </summary>
        public static class Window1
        {
            public static string ChoosePathNotifyBox => LocalizationManager.Instance.Translate("LogPackUtil.Window1.ChoosePathNotifyBox");

            public static string SaveFailedResultNotifyBox => LocalizationManager.Instance.Translate("LogPackUtil.Window1.SaveFailedResultNotifyBox");

            public static string SaveFileDialogFilter => LocalizationManager.Instance.Translate("LogPackUtil.Window1.SaveFileDialogFilter");

            public static string SaveFileDialogTitle => LocalizationManager.Instance.Translate("LogPackUtil.Window1.SaveFileDialogTitle");

            public static string SaveSuccessResultNotifyBox => LocalizationManager.Instance.Translate("LogPackUtil.Window1.SaveSuccessResultNotifyBox");
            /// <summary>
            /// The last three Window1 keys keep the exact casing of their property names, such as
            /// the lowercase l in Analyzelogs. A translation entry spelled with different casing
            /// would match only if Translate compares keys without regard to case.
            /// </summary>
            public static string SaveConfiguration => LocalizationManager.Instance.Translate("LogPackUtil.Window1.SaveConfiguration");
            public static string Analyzelogs => LocalizationManager.Instance.Translate("LogPackUtil.Window1.Analyzelogs");
            public static string Logpacking => LocalizationManager.Instance.Translate("LogPackUtil.Window1.Logpacking");
        }
        /// <summary>
        /// PlotTypes
        /// </summary>
        public static class PlotTypes
        {
            /// <summary>
            /// PlotTypes holds fifteen keys, one per property. The properties are plain strings,
            /// not enumeration values, so nothing here ties them to an enumeration.
            /// </summary>
            public static string TotalProcUsed => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.TotalProcUsed");

            public static string PrivateProcUsed => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.PrivateProcUsed");

            public static string PrivateMemoryUsed => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.PrivateMemoryUsed");

            public static string GcMemoryUsed => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.GcMemoryUsed");

            public static string ThreadsCount => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.ThreadsCount");

            public static string AnalyzedBinary => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.AnalyzedBinary");

            public static string EnqueuedBinary => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.EnqueuedBinary");

            public static string ShrinkedBinary => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.ShrinkedBinary");

            public static string WrittenBinary => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.WrittenBinary");

            /// <summary>
            /// MainReceiveFr, MainNoFr, AltReceiveFr and AltNoFr form two parallel pairs with Main
            /// and Alt prefixes, and each of the four needs its own translation entry.
            /// </summary>
            public static string MainReceiveFr => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.MainReceiveFr");

            public static string MainNoFr => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.MainNoFr");

            public static string AltReceiveFr => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.AltReceiveFr");

            public static string AltNoFr => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.AltNoFr");

            public static string Saved => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.Saved");

            public static string MotionDetector => LocalizationManager.Instance.Translate("LogPackUtil.PlotTypes.MotionDetector");
        }
        /// <summary>
        /// GraphVm
        /// </summary>
        public static class GraphVm
        {
            /// <summary>
            /// GraphVm's nine keys form a three-by-three grid: Performance, Archive and
            /// ChannelsInfo each have a Default, a Found and a NotFound header, for example
            /// DefaultArchiveHeader, ArchiveFoundHeader and ArchiveNotFoundHeader.
            /// </summary>
            public static string DefaultPerformanceHeader => LocalizationManager.Instance.Translate("LogPackUtil.GraphVm.DefaultPerformanceHeader");

            public static string DefaultArchiveHeader => LocalizationManager.Instance.Translate("LogPackUtil.GraphVm.DefaultArchiveHeader");

            public static string DefaultChannelsInfoHeader => LocalizationManager.Instance.Translate("LogPackUtil.GraphVm.DefaultChannelsInfoHeader");

            /// <summary>
            /// The Found headers put the subject before the word Found, while the Default headers
            /// put Default first. The key names do not follow one pattern, so each must be copied
            /// exactly.
            /// </summary>
            public static string PerformanceFoundHeader => LocalizationManager.Instance.Translate("LogPackUtil.GraphVm.PerformanceFoundHeader");

            public static string ArchiveFoundHeader => LocalizationManager.Instance.Translate("LogPackUtil.GraphVm.ArchiveFoundHeader");

            public static string ChannelsInfoFoundHeader => LocalizationManager.Instance.Translate("LogPackUtil.GraphVm.ChannelsInfoFoundHeader");

            public static string PerformanceNotFoundHeader => LocalizationManager.Instance.Translate("LogPackUtil.GraphVm.PerformanceNotFoundHeader");

            public static string ArchiveNotFoundHeader => LocalizationManager.Instance.Translate("LogPackUtil.GraphVm.ArchiveNotFoundHeader");

            public static string ChannelsInfoNotFoundHeader => LocalizationManager.Instance.Translate("LogPackUtil.GraphVm.ChannelsInfoNotFoundHeader");
        }

        /// <summary>
        /// Has no summary, unlike the other nested classes, but its keys follow the same three-part
        /// form with LogViewerWindowVm in the middle.
        /// </summary>
        public static class LogViewerWindowVm
        {
            public static string FoldersNotFound => LocalizationManager.Instance.Translate("LogPackUtil.LogViewerWindowVm.FoldersNotFound");
            public static string UnknownError => LocalizationManager.Instance.Translate("LogPackUtil.LogViewerWindowVm.UnknownError");
            public static string ErrorWhileFindingLogs => LocalizationManager.Instance.Translate("LogPackUtil.LogViewerWindowVm.ErrorWhileFindingLogs");
            public static string LogsNotFound => LocalizationManager.Instance.Translate("LogPackUtil.LogViewerWindowVm.LogsNotFound");
            public static string ParsingCanceled => LocalizationManager.Instance.Translate("LogPackUtil.LogViewerWindowVm.ParsingCanceled");
            public static string ErrorWhileParsingLogs => LocalizationManager.Instance.Translate("LogPackUtil.LogViewerWindowVm.ErrorWhileParsingLogs");
            /// <summary>
            /// This key uses lowercase logs while ErrorWhileParsingLogs uses Logs, so each literal
            /// must be matched exactly as written.
            /// </summary>
            public static string Parsinglogs => LocalizationManager.Instance.Translate("LogPackUtil.LogViewerWindowVm.Parsinglogs");
        }
        /// <summary>
        /// Exceptions
        /// </summary>
        public static class Exceptions
        {
            /// <summary>
            /// Despite the class name, these properties throw nothing; each only returns translated
            /// text for its key, which the caller may use as a message.
            /// </summary>
            public static string GuidForParsingIsEmpty => LocalizationManager.Instance.Translate("LogPackUtil.Exceptions.GuidForParsingIsEmpty");

            public static string CantParsingLog => LocalizationManager.Instance.Translate("LogPackUtil.Exceptions.CantParsingLog");

            public static string ParsingUshortToGuidError => LocalizationManager.Instance.Translate("LogPackUtil.Exceptions.ParsingUshortToGuidError");

            public static string TryParseDateTimeError => LocalizationManager.Instance.Translate("LogPackUtil.Exceptions.TryParseDateTimeError");

            public static string UnknownPerformanceHeaders => LocalizationManager.Instance.Translate("LogPackUtil.Exceptions.UnknownPerformanceHeaders");

            /// <summary>
            /// UnknownPerformanceHeaders and UnknownPlotType are separate keys. Each is read only
            /// when its property is accessed, so an unused one never reaches Translate.
            /// </summary>
            public static string UnknownPlotType => LocalizationManager.Instance.Translate("LogPackUtil.Exceptions.UnknownPlotType");
        }
    }
}
