/*
 * A view model for one archive drive row in the configurator. It holds the drive's facts (name,
 * status, type, sizes, id) and four flags: archive, emergency, database and duplicate.
 * SelectedArchiveMode converts between those flags and a single mode choice. DriveStatusText,
 * DriveStatusColor and HasWarning are computed on read from the status, the flags and the drive
 * type. Of all the setters, only EnableDatabaseOnDrive raises PropertyChanged, so a bound view
 * refreshes those derived values only when that flag is assigned through its property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Gardalor.Config;
using Gardalor.Util;

using Gardalor.GUI;
using localR = Localization.Strings.Configurator.ArchiveDriveDataSource;
using localS = Localization.Strings.Configurator.ServerSettingsEditor;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Configurator
{
    class ArchiveDriveDataSource : INotifyPropertyChanged
    {
        /// <summary>
        /// Read once, in the constructor, to decide whether the Duplicate label is offered.
        /// </summary>
        private SecureDisabledFeaturesInfo _disabledFeaturesInfo;

        private string name;

        private ArchiveDriveStatus driveStatus;

        private bool isFilled;

        private Guid driveId;

        private bool _enabledArchive;

        /// <summary>
        /// Starts from ArchiveConfig.DefaultArchivePath, so a new row has a path before any is
        /// assigned.
        /// </summary>
        private string archivePath = ArchiveConfig.DefaultArchivePath;

        private int totalSize;

        private int freeSpace;

        private bool isPathChangeable;

        private int minDriveFreeSpace;

        private bool isMaxArchiveSizeInDaysChangeable;

        private int maxArchiveSizeInDays;

        private int maxArchiveSize;

        private int dataFileSize;

        private DriveType driveType;

        private bool _emergencyDrive;

        private bool _enableDatabaseOnDrive;

        private bool _duplicateDrive;

        /// <summary>
        /// Localized mode labels in the order NotUsed, ArchiveAndDb, ArchiveOnly, Emergency,
        /// EmergencyAndDb, DbOnly, with Duplicate optionally appended. The list is built once per
        /// instance, and DriveArchiveModes hands out this same list object.
        /// </summary>
        private readonly List<string> DriveArchiveModesS;

        public ArchiveDriveDataSource(SecureDisabledFeaturesInfo disabledFeaturesInfo) {
            _disabledFeaturesInfo = disabledFeaturesInfo;

            DriveArchiveModesS = new List<string> {
                localS.ArchiveOptionsExpander.NotUsed,
                localS.ArchiveOptionsExpander.ArchiveAndDb,
                localS.ArchiveOptionsExpander.ArchiveOnly,
                localS.ArchiveOptionsExpander.Emergency,
                localS.ArchiveOptionsExpander.EmergencyAndDb,
                localS.ArchiveOptionsExpander.DbOnly
            };
            // Duplicate is appended only when IsMasterDirectorArchivingEnabled returns false.
            // Otherwise the list has six entries.
            if (!_disabledFeaturesInfo.IsMasterDirectorArchivingEnabled()) {
                DriveArchiveModesS.Add(localS.ArchiveOptionsExpander.Duplicate);
            }
        }

        public string Name {
            get {
                return name;
            }
            set {
                name = value;
            }
        }

        public ArchiveDriveStatus DriveStatus {
            get {
                return driveStatus;
            }
            set {
                driveStatus = value;
            }
        }

        public bool IsFilled {
            get {
                return isFilled;
            }
            set {
                isFilled = value;
            }
        }

        /// <summary>
        /// Red only when archiving is enabled and the status is not Ok; every other case returns
        /// null, meaning no brush. For example, archiving disabled with DriveNotExists gives null.
        /// </summary>
        public Brush DriveStatusColor {
            get {
                if (EnabledArchive) {
                    return driveStatus == ArchiveDriveStatus.Ok ? null : Brushes.Red;
                }
                return null;
            }
        }

        /// <summary>
        /// Each non-Ok status yields its localized message, formatted with the drive name from
        /// PathUtils.GetCorrectDriveName. Archiving disabled, or a status not listed here, yields
        /// null.
        /// </summary>
        public string DriveStatusText {
            get {
                if (EnabledArchive) {
                    switch (driveStatus) {
                        case ArchiveDriveStatus.Ok:
                            // Even with an Ok status, archiving plus database on a Network drive
                            // produces the warning text instead of null.
                            if (CheckDatabaseWarning()) {
                                return string.Format(localS.DatabaseOnNetworkDriveWarning, PathUtils.GetCorrectDriveName(Name));
                            }
                            return null;

                        case ArchiveDriveStatus.ConfFilesBlockedOrCorrupted:
                            return string.Format(localS.DriveConfFilesBlockedOrCorrupted, PathUtils.GetCorrectDriveName(Name));

                        case ArchiveDriveStatus.ConfFilesNotExists:
                            return string.Format(localS.DriveConfFilesNotExists, PathUtils.GetCorrectDriveName(Name));

                        case ArchiveDriveStatus.ConfFilesNotMatch:
                            return string.Format(localS.DriveConfFilesNotMatch, PathUtils.GetCorrectDriveName(Name));

                        case ArchiveDriveStatus.DriveNotExists:
                            return string.Format(localS.DriveNotExists, PathUtils.GetCorrectDriveName(Name));

                        case ArchiveDriveStatus.DublicateDriveId:
                            return string.Format(localS.DublicateDriveId, PathUtils.GetCorrectDriveName(Name));

                        case ArchiveDriveStatus.DublicateDriveName:
                            return string.Format(localS.DublicateDriveName, PathUtils.GetCorrectDriveName(Name));

                        default:
                            return null;
                    }
                }
                return null;
            }
        }

        public Guid DriveId {
            get {
                return driveId;
            }
            set {
                driveId = value;
            }
        }

        /// <summary>
        /// Assigning this raises no notification, so status text and colour bound in the view are
        /// not refreshed by this change alone.
        /// </summary>
        public bool EnabledArchive {
            get {
                return _enabledArchive;
            }
            set {
                _enabledArchive = value;
            }
        }

        /// <summary>
        /// Has the same effect as the setter, a direct field write with no notification.
        /// </summary>
        public void SetEnableWithoutCheck(bool value) {
            _enabledArchive = value;
        }

        public int TotalSize {
            get {
                return totalSize;
            }
            set {
                totalSize = value;
            }
        }

        public int FreeSpace {
            get {
                return freeSpace;
            }
            set {
                freeSpace = value;
            }
        }

        public string ArchivePath {
            get {
                return archivePath;
            }
            set {
                archivePath = value;
            }
        }

        public bool IsPathChangeable {
            get {
                return isPathChangeable;
            }
            set {
                isPathChangeable = value;
            }
        }

        public int MinDriveFreeSpace {
            get {
                return minDriveFreeSpace;
            }
            set {
                minDriveFreeSpace = value;
            }
        }

        public bool IsMaxArchiveSizeInDaysChangeable {
            get {
                return isMaxArchiveSizeInDaysChangeable;
            }
            set {
                isMaxArchiveSizeInDaysChangeable = value;
            }
        }

        public int MaxArchiveSizeInDays {
            get {
                return maxArchiveSizeInDays;
            }
            set {
                maxArchiveSizeInDays = value;
            }
        }

        public int MaxArchiveSize {
            get {
                return maxArchiveSize;
            }
            set {
                maxArchiveSize = value;
            }
        }

        public int DataFileSize {
            get {
                return dataFileSize;
            }
            set {
                dataFileSize = value;
            }
        }

        public DriveType DriveType {
            get {
                return driveType;
            }
            set {
                driveType = value;
            }
        }

        /// <summary>
        /// Only Fixed, Network and Unknown have localized names; any other DriveType value, such as
        /// Removable, falls back to its enum name.
        /// </summary>
        public string DriveTypeName {
            get {
                if (driveType == DriveType.Fixed) {
                    return localR.DriveTypeLocal;
                }
                if (driveType == DriveType.Network) {
                    return localR.DriveTypeNetwork;
                }
                if (driveType == DriveType.Unknown) {
                    return localR.DriveTypeUnknown;
                }
                return driveType.ToString();
            }
        }

        /// <summary>
        /// Unlike DriveStatusText, this ignores the drive status: it is true whenever archiving and
        /// database are both enabled on a Network drive.
        /// </summary>
        public bool HasWarning {
            get {
                return CheckDatabaseWarning();
            }
        }

        public bool EmergencyDrive {
            get {
                return _emergencyDrive;
            }
            set {
                _emergencyDrive = value;
            }
        }

        /// <summary>
        /// The setter notifies the four derived properties but not EnableDatabaseOnDrive itself or
        /// SelectedArchiveMode.
        /// </summary>
        public bool EnableDatabaseOnDrive {
            get {
                return _enableDatabaseOnDrive;
            }
            set {
                _enableDatabaseOnDrive = value;
                OnPropertyChanged(nameof(DriveStatusColor));
                OnPropertyChanged(nameof(DriveStatusText));
                OnPropertyChanged(nameof(DriveTypeName));
                OnPropertyChanged(nameof(HasWarning));
            }
        }

        /// <summary>
        /// Writes the field without raising the notifications the property setter sends.
        /// </summary>
        public void SetDatabaseDriveWithoutCheck(bool enable) {
            _enableDatabaseOnDrive = enable;
        }

        public bool DuplicateDrive {
            get {
                return _duplicateDrive;
            }
            set {
                _duplicateDrive = value;
            }
        }

        /// <summary>
        /// Checks run in priority order: no flag set gives NotUsed, and Duplicate wins over all
        /// others. Archive alone gives ArchiveOnly, and all three of archive, emergency and
        /// database give EmergencyAndDb. Any other emergency combination gives Emergency, database
        /// without archive gives DbOnly, and the remaining archive-plus-database case gives
        /// ArchiveAndDb. For example, emergency and database without archive read as Emergency,
        /// because that test comes before DbOnly.
        /// </summary>
        public DriveArchiveModes SelectedArchiveMode {
            get {
                if (!(EnabledArchive || EnableDatabaseOnDrive || EmergencyDrive || DuplicateDrive)) {
                    return Configurator.DriveArchiveModes.NotUsed;
                } else {
                    if (DuplicateDrive) {
                        return Configurator.DriveArchiveModes.Duplicate;
                    } else if (EnabledArchive && !EmergencyDrive && !EnableDatabaseOnDrive) {
                        return Configurator.DriveArchiveModes.ArchiveOnly;
                    } else if (EnabledArchive && EmergencyDrive && EnableDatabaseOnDrive) {
                        return Configurator.DriveArchiveModes.EmergencyAndDb;
                    } else if (EmergencyDrive) {
                        return Configurator.DriveArchiveModes.Emergency;
                    } else if (!EnabledArchive && EnableDatabaseOnDrive) {
                        return Configurator.DriveArchiveModes.DbOnly;
                    } else {
                        return Configurator.DriveArchiveModes.ArchiveAndDb;
                    }
                }
            }
            set {
                // On a Network drive, choosing a mode that puts the database there (ArchiveAndDb,
                // DbOnly, EmergencyAndDb, Duplicate) asks for confirmation with no owner window.
                // Declining returns and leaves all four flags unchanged.
                if (driveType == DriveType.Network
                    && (value == Configurator.DriveArchiveModes.ArchiveAndDb || value == Configurator.DriveArchiveModes.DbOnly || value == Configurator.DriveArchiveModes.EmergencyAndDb || value == Configurator.DriveArchiveModes.Duplicate)
                    && !GUIcommon.ConfirmDlg(null, localR.NetworkDriveChosenWarning))
                    return;
                // Every case writes all four flags, so the getter reads back the same mode for
                // each of the seven values; Duplicate also turns on archive and database. An enum
                // value not listed here changes nothing.
                switch (value) {
                    case Configurator.DriveArchiveModes.NotUsed:
                        EnabledArchive = false;
                        EmergencyDrive = false;
                        EnableDatabaseOnDrive = false;
                        DuplicateDrive = false;
                        break;

                    case Configurator.DriveArchiveModes.ArchiveAndDb:
                        EnabledArchive = true;
                        EmergencyDrive = false;
                        EnableDatabaseOnDrive = true;
                        DuplicateDrive = false;
                        break;

                    case Configurator.DriveArchiveModes.ArchiveOnly:
                        EnabledArchive = true;
                        EmergencyDrive = false;
                        EnableDatabaseOnDrive = false;
                        DuplicateDrive = false;
                        break;

                    case Configurator.DriveArchiveModes.DbOnly:
                        EnabledArchive = false;
                        EmergencyDrive = false;
                        EnableDatabaseOnDrive = true;
                        DuplicateDrive = false;
                        break;

                    case Configurator.DriveArchiveModes.Emergency:
                        EnabledArchive = true;
                        EmergencyDrive = true;
                        EnableDatabaseOnDrive = false;
                        DuplicateDrive = false;
                        break;

                    case Configurator.DriveArchiveModes.EmergencyAndDb:
                        EnabledArchive = true;
                        EmergencyDrive = true;
                        EnableDatabaseOnDrive = true;
                        DuplicateDrive = false;
                        break;

                    case Configurator.DriveArchiveModes.Duplicate:
                        EnabledArchive = true;
                        EmergencyDrive = false;
                        EnableDatabaseOnDrive = true;
                        DuplicateDrive = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the constructor's list each time, not a copy.
        /// </summary>
        public List<string> DriveArchiveModes {
            get {
                return DriveArchiveModesS;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the caller's name when no argument is given; the callers in
        /// this class all pass nameof explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Reads the fields directly, so a value set through the WithoutCheck methods counts at
        /// once.
        /// </summary>
        private bool CheckDatabaseWarning() {
            return _enabledArchive && _enableDatabaseOnDrive && driveType == DriveType.Network;
        }
    }
}
