using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Dalledor.Imaging;
using Dalledor.Setup;
using Dalledor.Verify;
using Recar2.Core;
using Recar2.Core.UI;

namespace Recar2
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
    public static  class VideoCoreExtensions
    {
        /// <summary>
        /// Отображает диалоговое окно настройки программы.
        /// </summary>
        /// <param name="core"> Экземпляр реализации платформы распознавания. </param>
        /// <param name="owner"> Ссылка на объект, в качестве родительского окна которого будет отображено диалоговое окно. </param>
        public static DialogResult ShowSetupForm(this VideoCore core, IWin32Window owner = null)
        {
            // The help provider is created here for each dialog. The form is disposed once the
            // modal call returns.
            Argument.IsNotNull(core, "core");

            using (var form = new SetupForm(core.GetSetupControls(new HelpProvider())))
                return form.ShowDialog(owner);
        }


        /// <summary>
        /// Регистрирует изображение для отображения.
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleMistakenCallToGetType.2")]
        public static ImageVideoDisplayController RegisterImage(this IVideoChannel channel, Image image)
        {
            // Both arguments are checked before the controller is built, so a controller is never
            // created without a channel or an image.
            Argument.IsNotNull(channel, "channel");
            Argument.IsNotNull(image, "image");

            return new ImageVideoDisplayController(image)
                   {
                       VideoChannel = channel
                   };
        }
    }
}
