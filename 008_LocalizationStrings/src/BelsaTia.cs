/*
 * Returns translated strings through read-only static properties nested under BelsaTia.MainWindow,
 * each of which passes one fixed dotted key to LocalizationManager.Instance.Translate and returns
 * whatever that call gives back. Every key joins the outer class name, the nested class name and
 * the property name with dots, so BelsaTia, MainWindow and ArchiveDepth give
 * "BelsaTia.MainWindow.ArchiveDepth". Neither class has fields, so nothing is cached here and
 * every read of a property repeats the Translate call. The properties can be read in any order,
 * since each depends only on LocalizationManager.Instance at the moment of the read.
 */
namespace Localization.Strings
{
    /// <summary>
    /// Static and without fields, so it cannot be instantiated and holds no state; its only member
    /// is the nested MainWindow class, whose name supplies the second segment of each key.
    /// </summary>
    public static class BelsaTia
    {
        /// <summary>
        /// Key prefix "BelsaTia.MainWindow." must match this class path; renaming
        /// a class or property here without renaming the key in the language data breaks the
        /// lookup.
        /// </summary>
        public static class MainWindow
        {
            /// <summary>
            /// The key is a string literal, not built from the property name, so renaming the
            /// property in C# leaves the key unchanged, and editing the literal changes which entry
            /// is looked up even if the property keeps its name.
            /// </summary>
            public static string ArchiveDepth
            {
                // Getter only, with no setter, so the text can be read but never assigned through
                // this class.
                get
                {
                    // Instance is read again on this and every call, so the property uses whatever
                    // object Instance returns at the time of the read rather than one captured
                    // earlier.
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ArchiveDepth");
                }
            }
			public static string ArchiveDisk
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ArchiveDisk");
                }
            }
			public static string ArchiveSize
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ArchiveSize");
                }
            }
			public static string ArchiveWriteSpeed
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ArchiveWriteSpeed");
                }
            }
			public static string ConfigurationName
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ConfigurationName");
                }
            }
			/// <summary>
			/// Only the key goes to Translate, so any values a dialog shows next to this text must
			/// be combined with it by the caller.
			/// </summary>
			public static string ConfirmDlgText
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ConfirmDlgText");
                }
            }
			public static string ConstantReplicationEnabled
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ConstantReplicationEnabled");
                }
            }
			public static string CurrentState
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.CurrentState");
                }
            }
			public static string CurrentUserCantShutdown
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.CurrentUserCantShutdown");
                }
            }
			/// <summary>
			/// Returns the label text alone; no time value is passed to Translate, so formatting
			/// and attaching the time is left to the caller.
			/// </summary>
			public static string LastTimeConfigurationApplied
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.LastTimeConfigurationApplied");
                }
            }
			public static string LicenseNotInstalled
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.LicenseNotInstalled");
                }
            }
			public static string MenuItemClose
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.MenuItemClose");
                }
            }
			public static string MenuItemShow
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.MenuItemShow");
                }
            }
			public static string ReplicationServer
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ReplicationServer");
                }
            }
			public static string ReservedModeActivated
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ReservedModeActivated");
                }
            }
			/// <summary>
			/// ServerActive, ServerBlocked, ServerIsStopped and ServerNotConfigured are separate
			/// keys; no state value is passed in, so mapping a server state to one of them is done
			/// by the calling code.
			/// </summary>
			public static string ServerActive
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ServerActive");
                }
            }
			public static string ServerBlocked
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ServerBlocked");
                }
            }
			public static string ServerInitTime
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ServerInitTime");
                }
            }
			public static string ServerIsStopped
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ServerIsStopped");
                }
            }
			public static string ServerNotConfigured
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ServerNotConfigured");
                }
            }
			/// <summary>
			/// ServerPort and ServerVersion return label text only; the port number and version
			/// string are not passed to Translate here.
			/// </summary>
			public static string ServerPort
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ServerPort");
                }
            }
			public static string ServerVersion
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ServerVersion");
                }
            }
			/// <summary>
			/// SmartStatusLabelFail, SmartStatusLabelOneDiskGood and SmartStatusLabelSomeDisksGood
			/// take no disk count, so the caller decides which of the three to read.
			/// </summary>
			public static string SmartStatusLabelFail
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.SmartStatusLabelFail");
                }
            }
			public static string SmartStatusLabelOneDiskGood
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.SmartStatusLabelOneDiskGood");
                }
            }
			public static string SmartStatusLabelSomeDisksGood
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.SmartStatusLabelSomeDisksGood");
                }
            }
			public static string ProcessOfGettingData
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ProcessOfGettingData");
                }
            }
			/// <summary>
			/// RunConfigurator and RunConfiguratorTooltip are separate keys, each passed to
			/// Translate on its own, so a label and its tooltip get independent entries.
			/// </summary>
			public static string RunConfigurator
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.RunConfigurator");
                }
            }
			public static string RunConfiguratorTooltip
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.RunConfiguratorTooltip");
                }
            }
			/// <summary>
			/// McMonitorClient.MainWindow also has a ProgramName property; because both MainWindow
			/// classes are nested, C# code reaches this one only through BelsaTia.MainWindow,
			/// unless a using static directive brings it into scope.
			/// </summary>
			public static string ProgramName
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ProgramName");
                }
            }
			/// <summary>
			/// InstallLicence and InstallLicenceTooltip are spelled the same way in the property
			/// names and in the literals; a change of spelling has to be made in the literal and in
			/// the language data, not just in the property name.
			/// </summary>
			public static string InstallLicence
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.InstallLicence");
                }
            }
			public static string InstallLicenceTooltip
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.InstallLicenceTooltip");
                }
            }
			/// <summary>
			/// ArchiveDiskType, MainDrives, DuplicateDrives and ReservedDrives are read
			/// independently; adding another category means adding both a property with its own
			/// literal key here and a matching entry in the language data.
			/// </summary>
			public static string ArchiveDiskType
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ArchiveDiskType");
                }
            }
			public static string MainDrives
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.MainDrives");
                }
            }
			public static string DuplicateDrives
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.DuplicateDrives");
                }
            }
			public static string ReservedDrives
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.ReservedDrives");
                }
            }
			public static string SmartStatus
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.SmartStatus");
                }
            }
			/// <summary>
			/// OneDrive and MultiplyDrives are distinct keys; nothing here chooses between them by
			/// number.
			/// </summary>
			public static string OneDrive
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.OneDrive");
                }
            }
			public static string MultiplyDrives
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.MultiplyDrives");
                }
            }
			public static string Other
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.Other");
                }
            }
			public static string LastServerProblem
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.LastServerProblem");
                }
            }
			/// <summary>
			/// Drive and Drives are two keys with no count argument, so the caller decides which
			/// one to read.
			/// </summary>
			public static string Drives
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.Drives");
                }
            }
			public static string Drive
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.Drive");
                }
            }
			/// <summary>
			/// The order of properties in the class has no effect on lookup, since each key is a
			/// complete literal.
			/// </summary>
			public static string MsgServerNotAvailable
            {
                get
                {
                    return LocalizationManager.Instance.Translate("BelsaTia.MainWindow.MsgServerNotAvailable");
                }
            }
        }
    }
}
