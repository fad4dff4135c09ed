using System;
using Gardalor.Config;
using Configurator.MainMenu;

namespace Configurator
{
    /// <summary>The page of the main window that shows the editor once connected.</summary>
    internal interface IConfiguratorMain
    {
        void ShowCommonConfigEditorPage(CommonConfig cmnConfig, ConnectionCredentials credentials, Guid serverId, CommonConfigEditorVm editorVm);
    }
}
