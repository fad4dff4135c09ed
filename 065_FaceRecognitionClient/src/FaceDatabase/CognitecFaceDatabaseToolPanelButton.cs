using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media;
using Gardalor;
using Gardalor.GUI;
using FaceRecognition.Client.Common;
using GUISDK.Themes;
using Localization.Strings;

namespace FaceRecognition.Client.FaceDatabase
{
    /// <summary>
    /// Fixed Guid gives this menu item a stable identity across builds.
    /// </summary>
    [Guid("5b0e3c8a-2d7f-4f61-9c2e-8a4d1e6b7f90")]
    internal class CognitecFaceDatabaseToolPanelButton : IClientPluginMenuItem
    {
        public string Header => FaceRecognitionPlugin.Catalog.DataBaseCognitec;
        public Geometry PathImage => PathIconDictionary.GetTemplateByName("Face27Px");

        /// <summary>
        /// The button counts as active only when at least one channel uses the Cognitec face
        /// analytics engine.
        /// </summary>
        public bool HasActivePlugins(IPluginClientToolSet pluginToolSet)
        {            
            return FaceUtils.GetFaceAnalystChannels(pluginToolSet, FaceUtils.CognitecAnalystId).Any();
        }

        public void ShowWindow(IPluginClientToolSet pluginToolSet)
        {   
            // Guid.Empty is passed as the third argument; the context is created anew on every
            // click.
            var faceContext = FaceContext.Create(FaceUtils.CognitecAnalystId, pluginToolSet, Guid.Empty);
            faceContext.DatabasePresenter.ShowFaceDatabase();
        }
    }
}
