/*
 * Menu item, identified by its Guid attribute, that opens the car database window from the client
 * tool panel.
 */
using System.Runtime.InteropServices;
using System.Windows.Media;
using Gardalor.GUI;
using Gardalor;
using GUISDK.Themes;
using Localization.Strings.AutoVPRSPlugin;

namespace PlateRecognition.Client.CarDatabase
{
    [Guid("50d5a26a-367e-4668-a4d9-6a3d4cfab2ca")]
    internal class CarDatabaseToolPanelButton : IClientPluginMenuItem
    {
        public string Header { get { return CarCatalog.CatalogHeader; } }

        public Geometry PathImage
        {
            get { return PathIconDictionary.GetTemplateByName("Auto27Px"); }
        }

        public void ShowWindow(IPluginClientToolSet pluginToolSet)
        {
            // Opens in browse mode: false means no new record, and the plate number is empty.
            Common.CarContext.Create(pluginToolSet, System.Guid.Empty).DatabasePresenter.ShowModal(false, "");
        }

        /// <summary>
        /// Reports the item as available unconditionally.
        /// </summary>
        public bool HasActivePlugins(IPluginClientToolSet pluginToolSet)
        {
            return true;
        }
    }
}
