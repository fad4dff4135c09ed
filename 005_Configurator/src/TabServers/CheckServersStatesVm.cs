/*
 * View model tied to the CheckServersStates view by the View attribute; it passes the header to
 * its OK/Cancel base and keeps the common config it was created with.
 */
namespace Configurator.TabServers
{
    using System.Windows;
    using Gardalor;
    using Gardalor.GUI;
    using Gardalor.Util;
    using Common;
    using GUISDK.GuiEngine;

    [View(typeof(CheckServersStates))]
    internal class CheckServersStatesVm : ViewModelWithOkCancelOptions
    {
        public CheckServersStatesVm(string header, Gardalor.Config.CommonConfig commonConfig)
            : base(header)
        {
            CommonConfig = commonConfig;
        }

        public Gardalor.Config.CommonConfig CommonConfig { get; }
    }
}
