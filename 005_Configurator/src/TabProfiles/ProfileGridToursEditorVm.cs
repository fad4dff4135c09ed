/*
 * Editor view model that builds the item selector from the profiles provider and the user
 * interaction service, then reports that loading has finished.
 */
using System;
using Configurator.Common;
using GUISDK.Helpers;
using Localization.Strings.Configurator;

namespace Configurator.TabProfiles
{
    /// <summary>
    /// Вьюмодель редактора табличек с раскладкой
    /// </summary>
    internal class ProfileGridToursEditorVm : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Конструктор класса ProfileGridToursEditorVm
        /// </summary>
        public ProfileGridToursEditorVm(ProfilesProvider profilesProvider, Action finishLoading, IUserInteractiveService userInteractiveService)
        {
            ProfileItemSelectorVm = new ProfileItemSelectorVm(profilesProvider, userInteractiveService);
            // The finishLoading callback is optional; it runs synchronously at the very end of
            // construction, after ProfileItemSelectorVm has been assigned.
            finishLoading?.Invoke();
        }

        /// <summary>
        /// Вьюмодель селекторов
        /// </summary>
        public ProfileItemSelectorVm ProfileItemSelectorVm
        {
            get { return NotifyPropertyGet(() => ProfileItemSelectorVm); }
            set { NotifyPropertySet(() => ProfileItemSelectorVm, value); }
        }

        public void Dispose()
        {
        }
    }
}
