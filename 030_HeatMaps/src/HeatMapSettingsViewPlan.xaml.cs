/*
 * Hosts a plans editor in a user control. The constructor splits the host's server URL into host
 * and port, passing 8080 as the port fallback. It builds an admin login from the host's user name
 * and password hash and wraps it in server info with an empty Guid. Then it initializes
 * plansEditor with the common config, the current user and the providers from
 * PlansEditorForHeatmapKostyl. A button click closes the parent window.
 */
using System.Windows;
using System.Windows.Controls;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.Util;
using Configurator;
using Configurator.TabPlans;
using GUISDK.Controls;
using HeatMaps.Logic;
using LtvGorizontSDK;

/// <summary>
/// Логика взаимодействия для HeatMapSettingsViewPlan.xaml
/// </summary>
public partial class HeatMapSettingsPlanView : UserControl
{
    /// <summary>
    /// Конструктор.
    /// </summary>
    public HeatMapSettingsPlanView(ISettingsHost settingsHost)
    {
        // InitializeComponent must run first, because plansEditor is created from the XAML and
        // used below.
        this.InitializeComponent();
        string serverIp = UrlHelper.GetHostFromUrl(settingsHost.ServerUrl);
        int serverPort = UrlHelper.GetPortFromUrl(settingsHost.ServerUrl, 8080);
        ServerLogin serverLogin = new ServerLogin(serverIp, serverPort,
            settingsHost.UserName, settingsHost.PassHash, UserType.Admin);
        ConfiguratorServerInfo server = new ConfiguratorServerInfo(System.Guid.Empty, serverLogin, null, null);
        this.plansEditor.Initialize(server, (CommonConfig)settingsHost.CommonConfig, LoginUser.CurrentUser,
            PlansEditorForHeatmapKostyl.DecodedVideoProviderCreator,
            PlansEditorForHeatmapKostyl.ChannelsConfigReader,
            PlansEditorForHeatmapKostyl.RtChannelsProvider,
            PlansEditorForHeatmapKostyl.PluginClientTool);
    }

    /// <summary>
    /// If Parent is not a McStyledWindow, the cast yields null and the click does nothing.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        ((Window)(this.Parent as McStyledWindow))?.Close();
    }
}
