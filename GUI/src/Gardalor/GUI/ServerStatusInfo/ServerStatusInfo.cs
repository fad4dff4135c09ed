using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using Gardalor.ClientServer;

namespace Gardalor.GUI.ServerStatusInfo
{
    /// <summary>How the status block shows the server.</summary>
    public enum UiServerStatus
    {
        Ok,
        Err,
        ErrDescription,
        ServerStopped,
        StatusWithSelfDiagnosticIssues,
    }

    /// <summary>The server's status and its text, as the status block shows them.</summary>
    public class ServerStatusInfoViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public UiServerStatus Status { get; private set; }

        public string StatusText { get; private set; }

        public void UpdateStatus(UiServerStatus status, string statusText)
        {
            Status = status;
            StatusText = statusText;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StatusText)));
        }
    }

    /// <summary>The status block: the text of its ServerStatusInfoViewModel (DataContext).</summary>
    public class ServerStatusInfo : UserControl
    {
        public ServerStatusInfo()
        {
            var text = new TextBlock { TextWrapping = System.Windows.TextWrapping.Wrap };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(ServerStatusInfoViewModel.StatusText)));
            Content = text;
        }
    }

    /// <summary>The texts of a server's information for the status block and the tray.</summary>
    public static class ServerInfoStatusExtensions
    {
        /// <summary>False while the server reports no licence, an invalid or a refused one.</summary>
        public static bool IsLicenseValid(this ServerInfo serverInfo)
        {
            switch (serverInfo.ServerState)
            {
                case ServerStates.NoLicense:
                case ServerStates.IncorrectLicense:
                case ServerStates.LicenseError:
                case ServerStates.LicenseNotValid:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>The server's own description of its state, else the state's name.</summary>
        public static string GetStatusInfo(this ServerInfo serverInfo)
        {
            return string.IsNullOrEmpty(serverInfo.ServerStateDescription)
                ? serverInfo.ServerState.ToString()
                : serverInfo.ServerStateDescription;
        }

        /// <summary>The status, with the licence message when the licence is not valid.</summary>
        public static string GetToolTipWithLicense(this ServerInfo serverInfo)
        {
            var status = serverInfo.GetStatusInfo();
            return serverInfo.IsLicenseValid() ? status : status + "\n" + Localization.Strings.Common.MsgIncorrectLicense;
        }
    }
}
