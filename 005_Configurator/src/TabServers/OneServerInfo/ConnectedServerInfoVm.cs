/*
 * Builds the list of label/value rows shown for one connected server from a ServerInfo snapshot.
 * The constructor picks which rows to add, and in what order, from the server state, problem and
 * flags. For a started server it calls FillInfoForActiveServer, which uses
 * GetArchiveTypesDescription and GetSmartGoodDrivesDescription to turn flag values and SMART
 * records into display text. All rows are built once during construction, and the class itself
 * never rebuilds them afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Util;
using GUISDK.Helpers;
using Localization;
using Convert = System.Convert;
using Strings = Localization.Strings;
using NewArchive = Gardalor.NewArchive;

namespace Configurator.TabServers.OneServerInfo
{
    internal class ConnectedServerInfoVm : BaseViewModel
    {
        public ConnectedServerInfoVm(ServerInfo serverInfo)
        {
            // A server counts as connected only when a snapshot exists and its state is anything
            // but None, so NotConnected still gives true here.
            IsConnected = serverInfo != null && serverInfo.ServerState != ServerStates.None;
            // With a null snapshot the constructor stops here: IsConnected stays false and
            // ServerInfoItems is never assigned.
            if (serverInfo == null)
            {
                return;
            }

            ServerInfoItems = new ObservableCollection<ServerInfoItemVm>();

            // The state row is skipped for None, the same case that makes IsConnected false.
            if (serverInfo.ServerState != ServerStates.None)
            {
                var stateDescription = serverInfo.ServerState.GetLocalizedDescription();
                var stateItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.CurrentState, stateDescription);
                ServerInfoItems.Add(stateItem);
            }

            // The configuration and archive rows of a started server are inserted right after the
            // state row and before the init time, so they appear at that position in the list.
            if (serverInfo.ServerState == ServerStates.Started)
            {
                FillInfoForActiveServer(serverInfo);
            }

            // The init time is left out for the NotConnected and Service states but shown for all
            // others, None included. It is converted to local time and formatted with
            // DateTimeExtention.DefaultFormat.
            if (serverInfo.ServerState != ServerStates.NotConnected && serverInfo.ServerState != ServerStates.Service)
            {
                var timeStamp = serverInfo.ServerInitTime.ToLocalTime().ToString(DateTimeExtention.DefaultFormat);
                var timeStampItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.ServerInitTime, timeStamp);
                ServerInfoItems.Add(timeStampItem);
            }

            // No problem row appears for None, and UnableToStopAlarmRecordingSafely is filtered
            // out as well; any other problem value is shown with its localized description.
            if (serverInfo.ServerProblem != ServerProblems.None && serverInfo.ServerProblem != ServerProblems.UnableToStopAlarmRecordingSafely)
            {
                var problemDescription = serverInfo.ServerProblem.GetLocalizedDescription();
                var problemItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.LastServerProblem, problemDescription);
                ServerInfoItems.Add(problemItem);
            }

            // The version row joins the version string and the edition description with a comma,
            // e.g. version "X" gives "X, " followed by the edition text. A null or empty version
            // drops the whole row, so the edition is not shown either.
            if (!string.IsNullOrEmpty(serverInfo.ServerVersion))
            {
                var versionDescription = string.Format(
                    "{0}, {1}",
                    serverInfo.ServerVersion,
                    LtvGorizontEditionCapabilities.GetEditionDescription(serverInfo.LtvGorizontEdition));
                var versionItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.ServerVersion, versionDescription);
                ServerInfoItems.Add(versionItem);
            }

            if (!string.IsNullOrEmpty(serverInfo.IpDevicePackVersion))
            {
                var ipDevicePackVersion = serverInfo.IpDevicePackVersion;
                var item = new ServerInfoItemVm(Strings.Common.IpDevicePackVersion, ipDevicePackVersion);
                ServerInfoItems.Add(item);
            }

            // This row and the next both use the Other label, so a started server that is in
            // reserved mode and also a replication server with manual replication enabled shows
            // two Other rows.
            if (serverInfo.ServerState == ServerStates.Started && serverInfo.IsReservedModeActivated)
            {
                var reservedModeDescription = Strings.BelsaTia.MainWindow.ReservedModeActivated;
                var reservedModeItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.Other, reservedModeDescription);
                ServerInfoItems.Add(reservedModeItem);
            }

            if (serverInfo.ServerState == ServerStates.Started && serverInfo.IsReplicationServer && serverInfo.IsEnableManualReplication)
            {
                var manualReplicationdescription = Strings.BelsaTia.MainWindow.ConstantReplicationEnabled;
                var manualReplication = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.Other, manualReplicationdescription);
                ServerInfoItems.Add(manualReplication);
            }
        }

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        public bool IsConnected
        {
            get { return NotifyPropertyGet(() => IsConnected); }
            private set { NotifyPropertySet(() => IsConnected, value); }
        }

        public ObservableCollection<ServerInfoItemVm> ServerInfoItems
        {
            get { return NotifyPropertyGet(() => ServerInfoItems); }
            private set { NotifyPropertySet(() => ServerInfoItems, value); }
        }

        /// <summary>
        /// Builds the SMART status text from the drives whose IsDriveCorrect is true. Each name
        /// from PathUtils.GetCorrectDriveName is wrapped in double quotes and joined with ", ",
        /// then framed by a singular or plural prefix and suffix. With two matching drives a and b
        /// the result is Drives + "\"a\", \"b\"" + MultiplyDrives. A null list, a zero Capacity or
        /// no matching drives gives an empty string.
        /// </summary>
        private string GetSmartGoodDrivesDescription(ServerInfo serverInfo)
        {
            var smartGoodDescriotion = string.Empty;
            var mountedCorrectSmartInfo = serverInfo.HardDrivesSMART;

            if (mountedCorrectSmartInfo == null || mountedCorrectSmartInfo.Capacity <= 0)
            {
                return smartGoodDescriotion;
            }
            var drivesSmartInfoWithCorrectSensors =
                mountedCorrectSmartInfo.Where(itemSmartInfo => itemSmartInfo.IsDriveCorrect == true).ToList();

            var driveNames = string.Empty;
            foreach (var item in drivesSmartInfoWithCorrectSensors)
            {
                var name = string.Format("\"{0}\"", PathUtils.GetCorrectDriveName(item.RelatedHardDiskPartitionsMounPoint));
                // The first name starts the list without a separator; each later name gets a
                // leading comma.
                if (driveNames == string.Empty)
                {
                    driveNames = name;
                    continue;
                }
                driveNames += string.Format(", {0}", name);
            }

            if (drivesSmartInfoWithCorrectSensors.Count == 1)
            {
                smartGoodDescriotion = string.Format(
                    "{0}{1}{2}",
                    Strings.BelsaTia.MainWindow.Drive,
                    driveNames,
                    Strings.BelsaTia.MainWindow.OneDrive
                    );
            }
            else if (drivesSmartInfoWithCorrectSensors.Count > 1)
            {
                smartGoodDescriotion = string.Format(
                    "{0}{1}{2}",
                    Strings.BelsaTia.MainWindow.Drives,
                    driveNames,
                    Strings.BelsaTia.MainWindow.MultiplyDrives
                    );
            }

            return smartGoodDescriotion;
        }

        /// <summary>
        /// Lists the archive drive types the server writes to, in the fixed order Main, Duplicate,
        /// Reserved, joined with ", ". For example, Main|Reserved gives MainDrives + ", " +
        /// ReservedDrives. None, or a value with none of these three flags set, gives an empty
        /// string.
        /// </summary>
        private string GetArchiveTypesDescription(ServerInfo serverInfo)
        {
            var descriotion = string.Empty;
            var archiveTypes = serverInfo.ArchiveWritingDriveTypes;
            if (archiveTypes != NewArchive.ArchiveTypes.None)
            {
                if (archiveTypes.HasFlag(NewArchive.ArchiveTypes.Main))
                {
                    descriotion += Strings.BelsaTia.MainWindow.MainDrives;
                }
                if (archiveTypes.HasFlag(NewArchive.ArchiveTypes.Duplicate))
                {
                    if (descriotion == string.Empty)
                    {
                        descriotion = Strings.BelsaTia.MainWindow.DuplicateDrives;
                    }
                    else
                    {
                        descriotion += string.Format(", {0}", Strings.BelsaTia.MainWindow.DuplicateDrives);
                    }
                }
                if (archiveTypes.HasFlag(NewArchive.ArchiveTypes.Reserved))
                {
                    if (descriotion == string.Empty)
                    {
                        descriotion = Strings.BelsaTia.MainWindow.ReservedDrives;
                    }
                    else
                    {
                        descriotion += string.Format(", {0}", Strings.BelsaTia.MainWindow.ReservedDrives);
                    }
                }
            }

            return descriotion;
        }

        /// <summary>
        /// Appends the rows for a running server in display order: configuration name, time it was
        /// applied, archive size, write speed, drive types, SMART status, archive depth (only when
        /// known) and port. An empty text from a helper method still adds its row, with an empty
        /// value.
        /// </summary>
        private void FillInfoForActiveServer(ServerInfo serverInfo)
        {
            var configurationName = serverInfo.ConfigName;
            var configareItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.ConfigurationName, configurationName);
            ServerInfoItems.Add(configareItem);

            var lastTimeAccepted = serverInfo.ConfigTimeStamp.ToLocalTime().ToString(DateTimeExtention.DefaultFormat);
            configareItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.LastTimeConfigurationApplied, lastTimeAccepted);
            ServerInfoItems.Add(configareItem);

            // The megabyte total is divided by 1024, so the shown value is in gigabytes.
            var totalArchiveText = (serverInfo.TotalArchiveSizeInMb / 1024).ToString();
            configareItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.ArchiveSize, totalArchiveText);
            ServerInfoItems.Add(configareItem);

            // Bytes per second are divided by 1024*1024 as a double and shown with two decimals:
            // 3145728 bytes/s shows as 3.00, with the decimal separator taken from the current
            // culture.
            var writingSpeedText = (serverInfo.ArchiveWriteBytesPerSecond / (1024.0 * 1024)).ToString("0.00");
            configareItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.ArchiveWriteSpeed, writingSpeedText);
            ServerInfoItems.Add(configareItem);

            var archiveTypes = GetArchiveTypesDescription(serverInfo);
            configareItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.ArchiveDiskType, archiveTypes);
            ServerInfoItems.Add(configareItem);

            var smartGoodDrives = GetSmartGoodDrivesDescription(serverInfo);
            configareItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.SmartStatus, smartGoodDrives);
            ServerInfoItems.Add(configareItem);

            // When ServerLatestRecordTime is DateTime.MinValue the depth row is left out.
            // Otherwise the depth is the number of days from that time to DateTime.UtcNow, with
            // one decimal: a record 36 hours old shows 1.5.
            if (serverInfo.ServerLatestRecordTime != DateTime.MinValue)
            {
                var archiveDepthText = (DateTime.UtcNow - serverInfo.ServerLatestRecordTime).TotalDays.ToString("0.0");
                configareItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.ArchiveDepth, archiveDepthText);
                ServerInfoItems.Add(configareItem);
            }

            var serverPort = serverInfo.ServerPort.ToString();
            configareItem = new ServerInfoItemVm(Strings.BelsaTia.MainWindow.ServerPort, serverPort);
            ServerInfoItems.Add(configareItem);
        }
    }
}
