/*
 * Plugin entry point the host finds by its Guid. Initialize first sets up a shared logger, then
 * registers the face visualizer, the two face database menu buttons and the two analyst clients
 * with the host.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Gardalor;
using FaceRecognition.Client.Common;
using FaceRecognition.Client.Configurator.Cognitec;
using FaceRecognition.Client.Configurator.ThreeDiVi;
using FaceRecognition.Client.FaceDatabase;
using FaceRecognition.Client.Visualizing;
using Localization;

namespace FaceRecognition.Client
{
    [Guid("3DE8200E-69EA-44A4-999E-8AF56770670A")]
    // ReSharper disable once InconsistentNaming
    internal class PluginDefinition : IPlugin
    {
        #region Implementation of IPlugin

        public Guid Id
        {
            // Returns the same Guid as the class attribute, so the two values must stay identical.
            get { return new Guid("3DE8200E-69EA-44A4-999E-8AF56770670A"); }
        }

        public string Name
        {
            get { return Strings.FaceRecognitionPlugin.ModuleName; }
        }

        public string Manufacturer
        {
            get { return "Northwind Video Systems"; }
        }

        public void Initialize(IPluginHost host)
        {
            var logManager = host.GetLogManager();
            // The logger is created before GetLogger fetches it. Storing it in the static
            // LogManager.LogMgr gives the plugin one logger, and this happens before any
            // registration in Initialize.
            logManager.CreateLogger("FaceRecognition");
            LogManager.LogMgr = logManager.GetLogger("FaceRecognition");

            // The visualizer and both menu buttons receive both analyst ids, so each is offered
            // for either analyst.
            var analystIDs = new List<Guid> { FaceUtils.CognitecAnalystId, FaceUtils.ThreeDiViAnalystId };

            host.RegisterRTVisualizer(typeof(FaceVisualizer), analystIDs);

            host.RegisterMenuItem(typeof(ThreeDiViFaceDatabaseToolPanelButton), analystIDs);
            host.RegisterMenuItem(typeof(CognitecFaceDatabaseToolPanelButton), analystIDs);

            host.RegisterAnalystClient(typeof(CognitecClient));
            host.RegisterAnalystClient(typeof(ThreeDiViClient));
        }
        #endregion
    }
}
