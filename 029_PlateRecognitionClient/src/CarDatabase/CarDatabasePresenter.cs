/*
 * Opens and tracks one car database window. GetService caches a single presenter, so every caller
 * shares it, and the first call's arguments win. ShowModal either reuses the open window,
 * activating it and then opening a new record or reloading, or builds the view model, view and
 * window and wires their events. Closing the window clears the stored references, so the next
 * ShowModal builds a fresh window. The window is opened with Show, not as a dialog.
 */
using Gardalor;
using Gardalor.GUI;
using System;
using System.Collections.Concurrent;
using PlateRecognition.Client.Common;
using PlateRecognition.Common;
using GUISDK.Controls;
using GUISDK.Helpers;
using GUISDK.Styles;
using Localization.Strings.AutoVPRSPlugin;
using WindowStartupLocation = System.Windows.WindowStartupLocation;

namespace PlateRecognition.Client.CarDatabase
{
	internal class CarDatabasePresenter:ICarDatabasePresenter
	{
        /// <summary>
        /// Only ever keyed by Guid.Empty, so it holds at most one presenter.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, ICarDatabasePresenter> AnalystByServiceMap = new ConcurrentDictionary<Guid, ICarDatabasePresenter>();
        private string _plateNumber;
        private readonly IPluginClientToolSet _pluginToolSet;
        private readonly ICarDatabaseRemoteProvider _carDatabaseRemoteProvider;
        private McStyledWindow _activeOrDefault;
        private CarDatabaseVm _carDatabaseVm;

        public event Action CarDatabaseModified;

        public event Action CarDatabaseClosed;

        public static ICarDatabasePresenter GetService(IPluginClientToolSet pluginToolSet, ICarDatabaseRemoteProvider carDatabaseRemoteProvider)
        {
            // Under concurrent first calls, ConcurrentDictionary may run the factory more than
            // once, but only one presenter is stored and returned.
            return AnalystByServiceMap.GetOrAdd(Guid.Empty, guid => new CarDatabasePresenter(pluginToolSet, carDatabaseRemoteProvider));
        }

        private CarDatabasePresenter(IPluginClientToolSet pluginToolSet, ICarDatabaseRemoteProvider carDatabaseRemoteProvider)
        {
            _pluginToolSet = pluginToolSet;
            _carDatabaseRemoteProvider = carDatabaseRemoteProvider;
        }

        public void ShowModal(bool isNewRecord, string plateNumber)
        {
            _plateNumber = plateNumber;
            try
            {
                // The reuse path. If it throws, the exception is logged and execution falls
                // through to building a new window.
                if(_activeOrDefault!=null)
                {
                    _activeOrDefault?.Activate();
                    if (isNewRecord)
                    {
                        _carDatabaseVm?.OpenRecordEditorWithNewRecordAsync(_plateNumber);
                    }
                    else
                    {
                        _carDatabaseVm?.ReloadRecords();
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, "CarDatabaseWindowCreator->ShowModal");
            }

            var carDatabaseVM = new CarDatabaseVm(_carDatabaseRemoteProvider, _pluginToolSet);
            var carDatabaseView = new CarDatabaseView
            {
                DataContext = carDatabaseVM
            };
            carDatabaseVM.ShowInfo += carDatabaseView.ShowInfo;
            // The view's ActivateGroupsEditor gets two handlers: this one refreshes groups, and
            // the one below shows the back button with the groups header.
            carDatabaseView.ActivateGroupsEditor += carDatabaseVM.RefreshGroups;
            if (isNewRecord)
            {
                carDatabaseVM.OpenRecordEditorWithNewRecordAsync(_plateNumber);;
            }
            else
            {
                carDatabaseVM.PrepareDatabaseToEditingRecord(_plateNumber);
            }
            carDatabaseVM.CarDatabaseModified += () =>
            {
                CarDatabaseModified?.Invoke();
            };
            var wnd = new McStyledWindow
            {
                MinWidth = 800,
                MinHeight = 600,
                Width = 1024,
                Height = 700,
                Content = carDatabaseView,
                Title = CarCatalog.CatalogHeader,
                Owner = AncestorHelper.FindActiveWindow()
            };
            wnd.SetValue(WindowStyleDependencyObject.MinimizeEnabledProperty, false);

            carDatabaseView.ActivateGroupsEditor += () =>
            {
                wnd.ShowBackButtonWithSecondHeader(CarCatalog.GroupsEditing);
            };

            // A close request from the view model closes the window. The window's Closed event
            // then resets this presenter.
            carDatabaseVM.CarDatabaseClosed += wnd.Close;
            wnd.Closed += WndOnClosed;
            // Back leaves the groups editor instead of closing the window.
            wnd.Back+= () =>
            {
                carDatabaseView.CloseGroupsEditor();
            };
            // Stored so that a later ShowModal reuses this window instead of opening a second one.
            _activeOrDefault = wnd;
            _carDatabaseVm = carDatabaseVM;
            wnd.Show();
        }

        /// <summary>
        /// The using block disposes the content if it is an ICloseableContent; otherwise the
        /// as-cast gives null and nothing is disposed. The cleared fields make the next ShowModal
        /// create a new window.
        /// </summary>
        private void WndOnClosed(object sender, EventArgs eventArgs)
        {
            using (((McStyledWindow)sender).Content as GUISDK.ICloseableContent)
            {
            }
            _activeOrDefault = null;
            _carDatabaseVm = null;
            CarDatabaseClosed?.Invoke();
        }
    }
}
