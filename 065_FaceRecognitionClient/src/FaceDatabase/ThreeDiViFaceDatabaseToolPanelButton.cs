/*
 * Menu item that opens the face database for the ThreeDiVi analyst. It reports itself as usable
 * when the tool set has a channel for that analyst. When asked, it builds a face context and has
 * that context's database presenter show the window.
 */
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
    [Guid("f950dc5d-6e8e-4636-bd90-da335f6c57a2")]
    internal class ThreeDiViFaceDatabaseToolPanelButton : IClientPluginMenuItem
    {
        public string Header => FaceRecognitionPlugin.Catalog.DataBase;
        public Geometry PathImage => PathIconDictionary.GetTemplateByName("Face27Px");

        public bool HasActivePlugins(IPluginClientToolSet pluginToolSet)
        {            
            // Any() stops at the first matching channel, so true only means at least one exists.
            return FaceUtils.GetFaceAnalystChannels(pluginToolSet, FaceUtils.ThreeDiViAnalystId).Any();
        }

        public void ShowWindow(IPluginClientToolSet pluginToolSet)
        {   
            var faceContext = FaceContext.Create(FaceUtils.ThreeDiViAnalystId, pluginToolSet, Guid.Empty);
            faceContext.DatabasePresenter.ShowFaceDatabase();
        }
    }
}
