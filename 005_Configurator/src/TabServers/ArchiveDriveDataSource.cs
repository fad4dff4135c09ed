/*
 * Holds the editable settings and status of one logical drive in the server settings editor, and
 * turns them into display values. Four flags are the stored state: archive enabled, emergency,
 * database on drive and duplicate. SelectedArchiveMode reads these flags as a single mode; when
 * set, it rewrites all four together, after an optional confirmation for network drives. The
 * status colour, status text, type name and warning flag are computed on every read from those
 * flags, DriveStatus, DriveType and Name. Change notifications are raised only from the
 * EnableDatabaseOnDrive and SelectedArchiveMode setters, so other property writes do not refresh
 * bound views by themselves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.Util;
using GUISDK.Themes;
using PathUtils = Gardalor.Util.PathUtils;
using Strings = Localization.Strings;

namespace Configurator.TabServers
{
    /// <summary>
    ///     Реквизиты конфигурационного логического диска
    /// </summary>
    internal class ArchiveDriveDataSource : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for three of the four mode flags; EnabledArchive is an auto-property
        /// instead.
        /// </summary>
        private bool _emergencyDrive;
        private bool _enableDatabaseOnDrive;
        private bool _duplicateDrive;
        /// <summary>
        /// Captions offered for mode selection, filled once in the constructor and returned as the
        /// same list instance by DriveArchiveModes.
        /// </summary>
        private readonly List<string> DriveArchiveModesS;

        /// <summary>
        /// License feature information, consulted only in the constructor to decide whether the
        /// Duplicate caption is offered.
        /// </summary>
        private readonly FeaturesInfoForOldLic _disabledFeaturesInfo;

        public ArchiveDriveDataSource(FeaturesInfoForOldLic disabledFeaturesInfo)
        {
            _disabledFeaturesInfo = disabledFeaturesInfo;
            DriveArchiveModesS = new List<string>
                {
                    Strings.Configurator.ServerSettingsEditor.ArchiveOptionsExpander.NotUsed,
                    Strings.Configurator.ServerSettingsEditor.ArchiveOptionsExpander.ArchiveAndDb,
                    Strings.Configurator.ServerSettingsEditor.ArchiveOptionsExpander.ArchiveOnly,
                    Strings.Configurator.ServerSettingsEditor.ArchiveOptionsExpander.Emergency,
                    Strings.Configurator.ServerSettingsEditor.ArchiveOptionsExpander.EmergencyAndDb,
                    Strings.Configurator.ServerSettingsEditor.ArchiveOptionsExpander.DbOnly
                };
            // Duplicate is appended last, so the list has seven entries when the feature is
            // available and six when IsDublicateArchiveDisabled returns true.
            if (!_disabledFeaturesInfo.IsDublicateArchiveDisabled())
                DriveArchiveModesS.Add(Strings.Configurator.ServerSettingsEditor.ArchiveOptionsExpander.Duplicate);
        }
        /// <summary>
        ///     Название логического диска
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Статус логического диска
        /// </summary>
        public ArchiveDriveStatus DriveStatus { get; set; }

        /// <summary>
        ///     Статус заполнения базы
        /// </summary>
        public bool IsFilled { get; set; }

        public Brush DriveStatusColor
        {
            get
            {
                // A drive not used for archiving gets no highlight whatever its status; otherwise
                // any status other than Ok gives the orange brush and Ok gives null.
                if (!EnabledArchive)
                    return null;
                return DriveStatus != ArchiveDriveStatus.Ok ? StyleDictionary.OrangeBrush : null;
            }
        }

        /// <summary>
        ///     Статус доступности конфигурационного логического диска
        /// </summary>
        public string DriveStatusText
        {
            get
            {
                // Messages are produced only for archive-enabled drives, so a database-only drive
                // gets null here even when HasWarning is true, for example DbOnly on a network
                // drive.
                if (EnabledArchive)
                {
                    if (DriveStatus == ArchiveDriveStatus.Ok)
                    {
                        // An Ok drive still reports the network-database warning when the database
                        // is kept on a network drive; otherwise there is no message.
                        return CheckDatabaseWarning() ? 
                            String.Format(Strings.Configurator.ServerSettingsEditor.DatabaseOnNetworkDriveWarning, PathUtils.GetCorrectDriveName(Name)) : null;
                    }
                    // Each remaining status maps to its own localized template, filled with the
                    // drive name as normalized by PathUtils.GetCorrectDriveName; a status not
                    // listed here falls through to null.
                    if (DriveStatus == ArchiveDriveStatus.FilesBlocked)
                        return String.Format(Strings.Configurator.ServerSettingsEditor.DriveConfFilesBlockedOrCorrupted, PathUtils.GetCorrectDriveName(Name));
                    if (DriveStatus == ArchiveDriveStatus.FilesNotExists)
                        return String.Format(Strings.Configurator.ServerSettingsEditor.DriveConfFilesNotExists, PathUtils.GetCorrectDriveName(Name));
                    if (DriveStatus == ArchiveDriveStatus.FilesNotMatch)
                        return String.Format(Strings.Configurator.ServerSettingsEditor.DriveConfFilesNotMatch, PathUtils.GetCorrectDriveName(Name));
                    if (DriveStatus == ArchiveDriveStatus.NotExists)
                        return String.Format(Strings.Configurator.ServerSettingsEditor.DriveNotExists, PathUtils.GetCorrectDriveName(Name));
                    if (DriveStatus == ArchiveDriveStatus.IdDuplicated)
                        return String.Format(Strings.Configurator.ServerSettingsEditor.DublicateDriveId, PathUtils.GetCorrectDriveName(Name));
                    if (DriveStatus == ArchiveDriveStatus.NameDuplicated)
                        return String.Format(Strings.Configurator.ServerSettingsEditor.DublicateDriveName, PathUtils.GetCorrectDriveName(Name));
                }

                return null;
            }
        }

        /// <summary>
        ///     Идентификатор конфигурационного логического диска
        /// </summary>
        public Guid DriveId { get; set; }

        /// <summary>
        ///     Признак используется ли данный логический диск для архива
        /// </summary>
        public bool EnabledArchive { get; set; }

        /// <summary>
        /// Assigns EnabledArchive directly, the same as the property setter, and raises no
        /// notification.
        /// </summary>
        public void SetEnableWithoutCheck(bool value)
        {
            EnabledArchive = value;
        }

        /// <summary>
        /// Размер логического диска (всего).
        /// </summary>
        public int TotalSize { get; set; }

        /// <summary>
        /// Размер логического диска (доступно).
        /// </summary>
        public int FreeSpace { get; set; }

        /// <summary>
        ///     Путь, куда производить архивирование
        /// </summary>
        public string ArchivePath { get; set; } = FormatUtils.ArchivePath;

        /// <summary>
        ///     Возможно ли менять путь архивации (например для эл. архивов)
        /// </summary>
        public bool IsPathChangeable { get; set; }

        /// <summary>
        ///     Минимальное свободное место на диске
        /// </summary>
        public int MinDriveFreeSpace { get; set; }

        /// <summary>
        ///     Возможно ли менять максимальное время хранения архива (например для эл. архивов)
        /// </summary>
        public bool IsMaxArchiveSizeInDaysChangeable { get; set; }

        /// <summary>
        ///     Максимальное время хранения архива
        /// </summary>
        public int MaxArchiveSizeInDays { get; set; }

        /// <summary>
        ///     Максимальный размер архива
        /// </summary>
        public int MaxArchiveSize { get; set; }

        /// <summary>
        ///     Размер файла хранения данных
        /// </summary>
        public int DataFileSize { get; set; }

        /// <summary>
        ///     Тип конфигурационного логического диска
        /// </summary>
        public DriveType DriveType { get; set; }

        public string DriveTypeName
        {
            get
            {
                // Fixed, Network and Unknown get localized captions; any other DriveType value is
                // shown by its enum name.
                if (DriveType == DriveType.Fixed)
                    return Strings.Configurator.ArchiveDriveDataSource.DriveTypeLocal;
                if (DriveType == DriveType.Network)
                    return Strings.Configurator.ArchiveDriveDataSource.DriveTypeNetwork;
                if (DriveType == DriveType.Unknown)
                    return Strings.Configurator.ArchiveDriveDataSource.DriveTypeUnknown;
                return DriveType.ToString();
            }
        }

        /// <summary>
        /// True exactly when the database is kept on a network drive; unlike DriveStatusText, it
        /// ignores EnabledArchive and DriveStatus.
        /// </summary>
        public bool HasWarning => CheckDatabaseWarning();

        /// <summary>
        ///     Признак использованиия диска в качестве аварийного
        /// </summary>
        public bool EmergencyDrive
        {
            get { return _emergencyDrive; }
            set { _emergencyDrive = value; }
        }

        /// <summary>
        ///     Признак ведения базы на диске
        /// </summary>
        public bool EnableDatabaseOnDrive
        {
            get { return _enableDatabaseOnDrive; }
            // Raises notifications for the four derived display properties so bound status views
            // re-read them; it does not notify EnableDatabaseOnDrive itself.
            set
            {
                _enableDatabaseOnDrive = value;
                OnPropertyChanged(nameof(DriveStatusColor));
                OnPropertyChanged(nameof(DriveStatusText));
                OnPropertyChanged(nameof(DriveTypeName));
                OnPropertyChanged(nameof(HasWarning));
            }
        }

        /// <summary>
        /// Writes the backing field without any of the notifications raised by the
        /// EnableDatabaseOnDrive setter.
        /// </summary>
        public void SetDatabaseDriveWithoutCheck(bool enable)
        {
            _enableDatabaseOnDrive = enable;
        }

        /// <summary>
        ///     Признак приема дубликатов объектов.
        /// </summary>
        public bool DuplicateDrive
        {
            get { return _duplicateDrive; }
            set { _duplicateDrive = value; }
        }

        public DriveArchiveModes SelectedArchiveMode
        {
            // Checks run in a fixed order and the first match wins: all flags false gives NotUsed,
            // and DuplicateDrive overrides everything else. For example, EnabledArchive false with
            // EmergencyDrive and EnableDatabaseOnDrive true fails the EmergencyAndDb test and
            // returns Emergency.
            get
            {
                if (!EnabledArchive && !EnableDatabaseOnDrive && !EmergencyDrive && !DuplicateDrive)
                {
                    return Configurator.TabServers.DriveArchiveModes.NotUsed;
                }

                if (DuplicateDrive)
                {
                    return Configurator.TabServers.DriveArchiveModes.Duplicate;
                }
                
                if (EnabledArchive && !EmergencyDrive && !EnableDatabaseOnDrive)
                {
                    return Configurator.TabServers.DriveArchiveModes.ArchiveOnly;
                }

                if (EnabledArchive && EmergencyDrive && EnableDatabaseOnDrive)
                {
                    return Configurator.TabServers.DriveArchiveModes.EmergencyAndDb;
                }

                if (EmergencyDrive)
                {
                    return Configurator.TabServers.DriveArchiveModes.Emergency;
                }

                // Reached only with EmergencyDrive false: database without archive is DbOnly, and
                // the one remaining case, archive plus database, falls through to ArchiveAndDb.
                if (!EnabledArchive && EnableDatabaseOnDrive)
                {
                    return Configurator.TabServers.DriveArchiveModes.DbOnly;
                }

                return Configurator.TabServers.DriveArchiveModes.ArchiveAndDb;
            }
            set
            {
                // On a network drive, any mode that puts the database on the drive, Duplicate
                // included, needs user confirmation. If the user declines, the flags stay as they
                // were and no notification is raised.
                if (DriveType == DriveType.Network
                    && (value == Configurator.TabServers.DriveArchiveModes.ArchiveAndDb
                        || value == Configurator.TabServers.DriveArchiveModes.DbOnly
                        || value == Configurator.TabServers.DriveArchiveModes.EmergencyAndDb
                        || value == Configurator.TabServers.DriveArchiveModes.Duplicate)
                    && !GUIcommon.ConfirmDlg(Strings.Configurator.ArchiveDriveDataSource.NetworkDriveChosenWarning))
                    return;

                // Every listed mode writes all four flags, so nothing from the previous mode
                // survives. Duplicate also enables archive and database, and the getter still
                // returns Duplicate because it tests DuplicateDrive first.
                switch (value)
                {
                    case Configurator.TabServers.DriveArchiveModes.NotUsed:
                        EnabledArchive = false;
                        EmergencyDrive = false;
                        EnableDatabaseOnDrive = false;
                        DuplicateDrive = false;
                        break;
                    case Configurator.TabServers.DriveArchiveModes.ArchiveAndDb:
                        EnabledArchive = true;
                        EmergencyDrive = false;
                        EnableDatabaseOnDrive = true;
                        DuplicateDrive = false;
                        break;
                    case Configurator.TabServers.DriveArchiveModes.ArchiveOnly:
                        EnabledArchive = true;
                        EmergencyDrive = false;
                        EnableDatabaseOnDrive = false;
                        DuplicateDrive = false;
                        break;
                    case Configurator.TabServers.DriveArchiveModes.DbOnly:
                        EnabledArchive = false;
                        EmergencyDrive = false;
                        EnableDatabaseOnDrive = true;
                        DuplicateDrive = false;
                        break;
                    case Configurator.TabServers.DriveArchiveModes.Emergency:
                        EnabledArchive = true;
                        EmergencyDrive = true;
                        EnableDatabaseOnDrive = false;
                        DuplicateDrive = false;
                        break;
                    case Configurator.TabServers.DriveArchiveModes.EmergencyAndDb:
                        EnabledArchive = true;
                        EmergencyDrive = true;
                        EnableDatabaseOnDrive = true;
                        DuplicateDrive = false;
                        break;
                    case Configurator.TabServers.DriveArchiveModes.Duplicate:
                        EnabledArchive = true;
                        EmergencyDrive = false;
                        EnableDatabaseOnDrive = true;
                        DuplicateDrive = true;
                        break;
                }

                // Raised even for a value the switch does not handle, which leaves the flags
                // unchanged; any EnableDatabaseOnDrive write above has already notified the
                // derived display properties.
                OnPropertyChanged(nameof(SelectedArchiveMode));
            }
        }

        public List<string> DriveArchiveModes => DriveArchiveModesS;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Because of CallerMemberName, a call without an argument passes the name of the calling
        /// member.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

      /// <summary>
      /// The single rule behind both the network warning text and HasWarning.
      /// </summary>
      private bool CheckDatabaseWarning()
        {
            return EnableDatabaseOnDrive && DriveType == DriveType.Network;
        }
    }
}
