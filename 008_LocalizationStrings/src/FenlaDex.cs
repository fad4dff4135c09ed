namespace Localization.Strings
{
    /// <summary>
    /// All keys in this file begin with "FenlaDex." followed by the nested
    /// class and property names. The summaries below state the key without that prefix.
    /// </summary>
    public static class FenlaDex
    {
        /// <summary>
        /// Strings for Wpf project FenlaDex for class BackupWindow.
        /// </summary>
        public static class BackupWindow
        {
            /// <summary>
            /// Key text is BackupWindow.AvailableSpaceText.
            /// </summary>
            public static string AvailableSpaceText => LocalizationManager.Instance.Translate("FenlaDex.BackupWindow.AvailableSpaceText");
            /// <summary>
            /// Key text is BackupWindow.BackupingError.
            /// </summary>
            public static string BackupingError => LocalizationManager.Instance.Translate("FenlaDex.BackupWindow.BackupingError");
            /// <summary>
            /// Key text is BackupWindow.BackupingIsDone.
            /// </summary>
            public static string BackupingIsDone => LocalizationManager.Instance.Translate("FenlaDex.BackupWindow.BackupingIsDone");
            /// <summary>
            /// Key text is BackupWindow.BackupingIsStopped.
            /// </summary>
            public static string BackupingIsStopped => LocalizationManager.Instance.Translate("FenlaDex.BackupWindow.BackupingIsStopped");
            /// <summary>
            /// Key text is BackupWindow.ClosingWhenBackupingProccesConfirm.
            /// </summary>
            public static string ClosingWhenBackupingProccesConfirm => LocalizationManager.Instance.Translate("FenlaDex.BackupWindow.ClosingWhenBackupingProccesConfirm");
            /// <summary>
            /// Key text is BackupWindow.DirCreationError.
            /// </summary>
            public static string DirCreationError => LocalizationManager.Instance.Translate("FenlaDex.BackupWindow.DirCreationError");
            /// <summary>
            /// Key text is BackupWindow.NoChannelsSelectedError.
            /// </summary>
            public static string NoChannelsSelectedError => LocalizationManager.Instance.Translate("FenlaDex.BackupWindow.NoChannelsSelectedError");
            /// <summary>
            /// Key text is BackupWindow.OutDirIsEmptyError.
            /// </summary>
            public static string OutDirIsEmptyError => LocalizationManager.Instance.Translate("FenlaDex.BackupWindow.OutDirIsEmptyError");
            /// <summary>
            /// Key text is BackupWindow.ProgressStatus.
            /// </summary>
            public static string ProgressStatus => LocalizationManager.Instance.Translate("FenlaDex.BackupWindow.ProgressStatus");
            /// <summary>
            /// Key text is BackupWindow.SetOutputFolderDialogDesc.
            /// </summary>
            public static string SetOutputFolderDialogDesc => LocalizationManager.Instance.Translate("FenlaDex.BackupWindow.SetOutputFolderDialogDesc");

            /// <summary>
            /// Key text is BackupWindow.ErrorTimeSpan.
            /// </summary>
            public static string ErrorTimeSpan => LocalizationManager.Instance.Translate("FenlaDex.BackupWindow.ErrorTimeSpan");
        }

        /// <summary>
        /// Strings for Wpf project FenlaDex for class MainWindow.
        /// </summary>
        public static class MainWindow
        {
            /// <summary>
            /// Key text is MainWindow.ChannelsTypeMain.
            /// </summary>
            public static string ChannelsTypeMain => LocalizationManager.Instance.Translate("FenlaDex.MainWindow.ChannelsTypeMain");
            /// <summary>
            /// Key text is MainWindow.ChannelsTypeOthers.
            /// </summary>
            public static string ChannelsTypeOthers => LocalizationManager.Instance.Translate("FenlaDex.MainWindow.ChannelsTypeOthers");
            /// <summary>
            /// Key text is MainWindow.ChannelsTypeReserved.
            /// </summary>
            public static string ChannelsTypeReserved => LocalizationManager.Instance.Translate("FenlaDex.MainWindow.ChannelsTypeReserved");
            /// <summary>
            /// Key text is MainWindow.ConvertationProcessError.
            /// </summary>
            public static string ConvertationProcessError => LocalizationManager.Instance.Translate("FenlaDex.MainWindow.ConvertationProcessError");
            /// <summary>
            /// Key text is MainWindow.EmptyDirsError.
            /// </summary>
            public static string EmptyDirsError => LocalizationManager.Instance.Translate("FenlaDex.MainWindow.EmptyDirsError");
            /// <summary>
            /// Key text is MainWindow.NoSelectedDirsError.
            /// </summary>
            public static string NoSelectedDirsError => LocalizationManager.Instance.Translate("FenlaDex.MainWindow.NoSelectedDirsError");
            /// <summary>
            /// Key text is MainWindow.UnknownChannelName.
            /// </summary>
            public static string UnknownChannelName => LocalizationManager.Instance.Translate("FenlaDex.MainWindow.UnknownChannelName");

            /// <summary>
            /// These two properties carry no summary, but they follow the same key pattern as the
            /// ones above them.
            /// </summary>
            public static string ChannelsTypeSdCards => LocalizationManager.Instance.Translate("FenlaDex.MainWindow.ChannelsTypeSdCards");
            /// <summary>
            /// Duplicate is a separate channel type text, distinct from Main, Others, Reserved and
            /// SdCards.
            /// </summary>
            public static string ChannelsTypeDuplicate => LocalizationManager.Instance.Translate("FenlaDex.MainWindow.ChannelsTypeDuplicate");
        }
    }
}
