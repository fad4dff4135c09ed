/*
 * Code-behind for the main configurator view. ShowCommonConfigEditorPage replaces the view's
 * content with a new CommonConfigEditor bound to the given view model. It then deletes cached plan
 * image files of that config that no plan uses.
 */
using System;
using System.IO;
using System.Windows.Controls;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.Util;

namespace Configurator.MainMenu
{
    public partial class ConfiguratorMain : UserControl, IConfiguratorMain
    {                                
        public ConfiguratorMain()
        {
            InitializeComponent();
        }

        public string GetFormattedLogStr(string info)
        {
            // Returns its input unchanged.
            return info;
        }

        void IConfiguratorMain.ShowCommonConfigEditorPage(
            CommonConfig cmnConfig,
            ConnectionCredentials credentials,
            Guid serverId,
            CommonConfigEditorVm editorVm)
        {
            var commonConfigEditor = new CommonConfigEditor
            {
                DataContext = editorVm
            };

            Content = commonConfigEditor;

            RemovePlans(cmnConfig);
        }

        void RemovePlans(CommonConfig cmnConfig)
        {            
            // Images are kept in one folder per config Id under PlansImagesPathConfigurator; if
            // that folder is missing, there is nothing to clean.
            if (!Directory.Exists(Path.Combine(AppPaths.PlansImagesPathConfigurator, cmnConfig.Id.ToString()))) return;         
            foreach (var filePath in Directory.GetFiles(Path.Combine(AppPaths.PlansImagesPathConfigurator, cmnConfig.Id.ToString())))
            {
                Guid imageId;         
                // Path.GetFileName keeps the extension, so only a bare Guid name parses; for
                // example, a name like "x.png" fails and that file is deleted.
                if (Guid.TryParse(Path.GetFileName(filePath), out imageId))
                {
                    // A negative index means no plan in cmnConfig.Plans refers to this image Id,
                    // so the file is removed.
                    if (PlansCommonProcessor.GetPlansIndexByImageId(imageId, cmnConfig.Plans) < 0)
                        FileHelper.DeleteFile(filePath);
                }
                else
                {
                    FileHelper.DeleteFile(filePath);
                }
            }
        }
    }
}
