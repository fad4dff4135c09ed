using GUISDK.Helpers;

namespace Configurator.MainMenu
{
    /// <summary>
    /// Вьюмодель для страницы "Нет прав"
    /// </summary>
    internal class NoRightsVm : BaseViewModel
    {
    }
}
