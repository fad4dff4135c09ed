using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Gardalor;
using Gardalor.GUI;
using Configurator.CamDiscovery.DiscoveryProcessing;
using GUISDK.Helpers;
using Gardalor.IpDevices.Discovery;
using Gardalor.IpDevices.Registration;
using GUISDK.Controls;
using Localization.Strings.Configurator.CamDiscovery;

namespace Configurator.CamDiscovery.ViewModels
{
    /// <summary>
    /// Dialog state for changing camera network addresses; the actual change runs in whoever
    /// handles ChangeAdresses or GroupIpChanging.
    /// </summary>
    internal class DevicesIpChangerViewModel : BaseViewModel
    {
        private ObservableCollection<DeviceIpViewModel> _deviceList = new ObservableCollection<DeviceIpViewModel>();

        /// <summary>
        /// Список камер, для которых разрешена смена адреса
        /// </summary>
        public ObservableCollection<DeviceIpViewModel> DeviceList
        {
            get { return _deviceList; }
            set
            {
                // The setter replaces the collection itself, so FillDeviceList after a swap adds
                // to the new instance.
                _deviceList = value;
                OnPropertyChanged("DeviceList");
            }
        }

        /// <summary>
        /// Подготовить список камер для работы диалога
        /// </summary>
        /// <param name="deviceList"></param>
        public void FillDeviceList(IEnumerable<CallevelGorizontDevInfo> deviceList)
        {
            // из камер управления оставляем только те, для которых разрешена смена адреса
            foreach (var devInfo in from devInfo in deviceList //из камер управления...
                where devInfo.DeviceVerificationType == VerificationType.Verified
                let deviceReference = ClientManager.GetInstance().DevicesByBrand[devInfo.DefinedBrand].Find(x => ClientManager.GetInstance().ProductNames[x] == devInfo.DefinedModel) //составляем список камер у которых можно смнить метод
                where deviceReference != Guid.Empty && ClientManager.GetInstance().SupportedDevices[deviceReference].ChangeIpAddress != null //разрешаем смену  метода 
                where ((ClientManager.GetInstance().SupportedDevices[deviceReference].ChangeIpAddressRequirements & ChangeIpAddressRequirements.LinkLocalAddress) == 0) || !string.IsNullOrEmpty(devInfo.LinkLocalAddress) //если метод требует LinkLocalAddress попускаем это учесть
                select new DeviceIpViewModel(deviceReference, devInfo) into viewModel where viewModel != null where _deviceList.All(x => x.CurrentAddress != viewModel.CurrentAddress) select viewModel)
            {
                // Duplicates by CurrentAddress are skipped against the list as it grows, so
                // calling FillDeviceList again only adds devices with addresses not already shown.
                _deviceList.Add(devInfo);
            }
        }

        /// <summary>
        /// Режим смены IP-адреса для нескольких камер
        /// </summary>
        public bool Multiselection
        {
            get
            {
                return _multiselection;
                
            }
            set
            {
                // Turning multiselection on selects every device, turning it off clears every
                // selection.
                _multiselection = value;
                foreach (var viewModel in DeviceList)
                {
                    viewModel.IsSelected = _multiselection;
                }
                OnPropertyChanged("Multiselection");
            }
        }
        // Событие запуска процесса группового изменения IP-адреса
        public event EventHandler GroupIpChanging;

        // Костыль: событие отправляет на процесс смены IP список камер
        public event EventHandler<EventArg<IEnumerable<DeviceIpViewModel>>> ChangeAdresses;

       // Команда "Применить" для выбранных камер
        public ICommand ApplyCommand
        {
            get { return _applyCommad ?? (_applyCommad = new RelayCommand(OnApplyCommandClick)); }
        }

        private ICommand _applyCommad;
        private bool _multiselection;

        /// <summary>
        /// Управление командой "Применить"
        /// </summary>
        /// <param name="o"></param>
        private void OnApplyCommandClick(object o)
        {
            if (ChangeAdresses != null)
            {
                // Only devices that switch to DHCP or get a different address are sent; unchanged
                // static entries are dropped.
                var devicesList = _deviceList.Where(x => x.IsDHCPMode || x.CurrentAddress != x.NewAddress);
                DeviceIpViewModel[] changeTargets = devicesList.ToArray();
                // With nothing to change the dialog stays open after the notice, so the operator
                // can edit and retry.
                if (changeTargets.Length == 0)
                {
                    McMessageBox.Show((Window)o, IpAdjusting.NoDevicesToAdjustNotify, 
                        IpAdjusting.NoDevicesToAdjust);
                    return;
                }
                // If no handler is attached, the dialog still closes with DialogResult true
                // without sending anything.
                ChangeAdresses(this, new EventArg<IEnumerable<DeviceIpViewModel>>(changeTargets));
            }
            ((Window)o).DialogResult = true;
            ((Window)o).Close();
        }

        // Команда для выключения диалога
        public ICommand CloseCommand
        {
            // The command parameter must be the dialog Window; any other object makes the cast
            // throw.
            get { return _closeCommad ?? (_closeCommad = new RelayCommand(o => ((Window)o).Close())); }
        }

        /// <summary>
        /// Команда групового изменения IP
        /// </summary>
        public ICommand GroupIpChangingCommand
        {
            get
            {
                return _groupIpChangingCommand ?? (_groupIpChangingCommand = new RelayCommand((o) =>
                {
                    OnGroupIpChanging();
                }));
            }
        }

        private ICommand _closeCommad;
        private ICommand _groupIpChangingCommand;

        /// <summary>
        /// реализация события группового изменения 
        /// </summary>
        private void OnGroupIpChanging()
        {
            // Copy to a local so a handler removed on another thread between the check and the
            // call cannot cause a null call.
            var handler = GroupIpChanging;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
    }
}
