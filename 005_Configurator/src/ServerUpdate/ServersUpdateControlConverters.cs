using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Gardalor.ServerUpdate;
using GUISDK;
using ServerUpdateStrings = Localization.Strings.Configurator.ServerUpdate;

namespace Configurator.ServerUpdate
{
    // The converters that ServersUpdateControl.xaml names.

    /// <summary>A date as the user reads it; no date (MinValue) is empty.</summary>
    internal class UpdateDateToStringConverter : ValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value)
        {
            return value == DateTime.MinValue ? string.Empty : value.ToShortDateString();
        }
    }

    /// <summary>
    /// The upload state (an enum) as "not started": true at its first value (NotStarted); the parameter True
    /// turns it round. For a Visibility target true is Visible, false Collapsed.
    /// </summary>
    internal class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return DependencyProperty.UnsetValue;
            var result = System.Convert.ToInt32(value) == 0;
            if (string.Equals(parameter as string, bool.TrueString, StringComparison.OrdinalIgnoreCase))
                result = !result;
            if (targetType == typeof(Visibility))
                return result ? Visibility.Visible : Visibility.Collapsed;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>True when the package on the server is older than the server's version.</summary>
    internal class DowngradeCheckConverter : ValueConverter<ServerUpdateInfo, bool>
    {
        protected override bool Convert(ServerUpdateInfo value)
        {
            Version serverVersion, downloadedVersion;
            return Version.TryParse(value.ServerVersion, out serverVersion) && Version.TryParse(value.DownloadedUpdateVersion, out downloadedVersion)
                   && serverVersion > downloadedVersion;
        }
    }

    /// <summary>Marks the storage server (of the screen's view model and the row's server id) with the column's caption.</summary>
    internal class LocalizedIsStorageServerConverter : MultiValueConverter<ServerUpdateControlViewModel, Guid?, string>
    {
        protected override string Convert(ServerUpdateControlViewModel value1, Guid? value2)
        {
            return value1 != null && value2 != null && value1.IsStorageServer(value2.Value) ? ServerUpdateStrings.IsStorage : string.Empty;
        }
    }

    /// <summary>A row's progress of sending the update to its server (of the overall status and the row's server id).</summary>
    internal class ServerUploadProgressConverter : MultiValueConverter<OverallUpdateStatus, Guid?, int>
    {
        protected override int Convert(OverallUpdateStatus value1, Guid? value2)
        {
            var serverStatus = value1 != null && value2 != null ? value1.GetOneServerUpdateStatus(value2.Value) : null;
            return serverStatus == null ? 0 : serverStatus.UpdateProgress;
        }
    }

    /// <summary>The state of a server's update as the user reads it.</summary>
    internal class ServerStateToStringConverter : ValueConverter<ServerUpdateStates, string>
    {
        protected override string Convert(ServerUpdateStates value)
        {
            switch (value)
            {
                case ServerUpdateStates.NotExist:
                    return ServerUpdateStrings.StatusWaiting;
                case ServerUpdateStates.None:
                case ServerUpdateStates.BaseVersion:
                case ServerUpdateStates.ReadyToDownload:
                case ServerUpdateStates.ReadyToUpdateProcess:
                    return ServerUpdateStrings.StatusReadyToDownload;
                case ServerUpdateStates.Downloading:
                    return string.Format(ServerUpdateStrings.Downloading, string.Empty);
                case ServerUpdateStates.Downloaded:
                case ServerUpdateStates.UpdateExist:
                case ServerUpdateStates.ReadyToInstall:
                    return ServerUpdateStrings.StatusReadyToInstall;
                case ServerUpdateStates.Installing:
                case ServerUpdateStates.Updating:
                case ServerUpdateStates.Running:
                    return ServerUpdateStrings.StatusInstalling;
                case ServerUpdateStates.Revert:
                case ServerUpdateStates.Reverting:
                case ServerUpdateStates.Undoing:
                    return ServerUpdateStrings.StatusReverting;
                case ServerUpdateStates.Error:
                case ServerUpdateStates.BackupCreationError:
                    return ServerUpdateStrings.StatusError;
                default:
                    return value.ToString();
            }
        }
    }

    /// <summary>Italic while the server is busy with its update (the parameter asks for it).</summary>
    internal class StateToEnabledConverter : ValueConverter<ServerUpdateStates, FontStyle>
    {
        protected override FontStyle Convert(ServerUpdateStates value)
        {
            return UpdateActionStates.IsBusy(value) ? FontStyles.Italic : FontStyles.Normal;
        }
    }

    /// <summary>The download action is offered while the server waits for a package.</summary>
    internal class ActionStateToEnabledConverter : ValueConverter<ServerUpdateStates, Visibility>
    {
        protected override Visibility Convert(ServerUpdateStates value)
        {
            return UpdateActionStates.CanDownload(value) ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>The install action is offered once the server holds a package.</summary>
    internal class StateToEnabledToVisibleConverter : ValueConverter<ServerUpdateStates, Visibility>
    {
        protected override Visibility Convert(ServerUpdateStates value)
        {
            return value == ServerUpdateStates.Downloaded || value == ServerUpdateStates.ReadyToInstall || value == ServerUpdateStates.UpdateExist
                ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>The revert action is offered after a failed update (as ServerUpdateStateToRevertPossibleConvereter).</summary>
    internal class ActionStateToEnabledToRevertConverter : ValueConverter<ServerUpdateStates, Visibility>
    {
        protected override Visibility Convert(ServerUpdateStates value)
        {
            return value == ServerUpdateStates.BackupCreationError || value == ServerUpdateStates.Error ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    internal static class UpdateActionStates
    {
        public static bool IsBusy(ServerUpdateStates state)
        {
            return state == ServerUpdateStates.Downloading || state == ServerUpdateStates.Installing || state == ServerUpdateStates.Updating
                   || state == ServerUpdateStates.Running || state == ServerUpdateStates.Reverting || state == ServerUpdateStates.Undoing;
        }

        public static bool CanDownload(ServerUpdateStates state)
        {
            return state == ServerUpdateStates.None || state == ServerUpdateStates.BaseVersion || state == ServerUpdateStates.ReadyToDownload
                   || state == ServerUpdateStates.ReadyToUpdateProcess;
        }
    }
}
