using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using GUISDK;
using GUISDK.Helpers;
using PlateRecognition.Client.Common;
using PlateRecognition.Common;

// Views and view models of the car database window that the repository does not hold, written from their callers
// (CarDatabaseVm, CarDatabaseView, the report and scheduled report settings).
namespace PlateRecognition.Client.CarDatabase
{
    /// <summary>A car of the database being shown or edited, with the groups it may be in.</summary>
    internal class CarDatabaseRecordVm : BaseViewModel
    {
        private readonly CarRecord _record;

        /// <param name="groups">All the groups; those of the record are selected.</param>
        public CarDatabaseRecordVm(CarRecord record, List<CarGroup> groups, bool isSelected, bool isEditable)
        {
            _record = record;
            IsSelected = isSelected;
            IsEditable = isEditable;
            Groups = new ComboWithCheckBoxesItems<CarGroupComboWithCheckBoxesVm>();
            foreach (var group in groups ?? new List<CarGroup>())
                Groups.Add(new CarGroupComboWithCheckBoxesVm(group, record.Groups.Any(g => g.Id == group.Id), group.Color.GetColorFromInt()));
            FillFrom(record);
        }

        public System.Guid Id => _record.Id;

        public bool IsSelected { get; set; }

        public bool IsEditable { get; set; }

        public ComboWithCheckBoxesItems<CarGroupComboWithCheckBoxesVm> Groups { get; }

        public ICommand DoubleClickCommand { get; set; }

        public string LicensePlateNumber
        {
            get => NotifyPropertyGet(() => LicensePlateNumber);
            set => NotifyPropertySet(() => LicensePlateNumber, value);
        }

        public string CarModel
        {
            get => NotifyPropertyGet(() => CarModel);
            set => NotifyPropertySet(() => CarModel, value);
        }

        public string CarColor
        {
            get => NotifyPropertyGet(() => CarColor);
            set => NotifyPropertySet(() => CarColor, value);
        }

        public string CarOwnerFirstName
        {
            get => NotifyPropertyGet(() => CarOwnerFirstName);
            set => NotifyPropertySet(() => CarOwnerFirstName, value);
        }

        public string CarOwnerSecondName
        {
            get => NotifyPropertyGet(() => CarOwnerSecondName);
            set => NotifyPropertySet(() => CarOwnerSecondName, value);
        }

        public string CarOwnerThirdName
        {
            get => NotifyPropertyGet(() => CarOwnerThirdName);
            set => NotifyPropertySet(() => CarOwnerThirdName, value);
        }

        public string AdditionalInfo
        {
            get => NotifyPropertyGet(() => AdditionalInfo);
            set => NotifyPropertySet(() => AdditionalInfo, value);
        }

        /// <summary>The record with the fields as edited (call UpdateGroupsInRecord first for the groups).</summary>
        public CarRecord GetRecord()
        {
            _record.LicensePlateNumber = LicensePlateNumber ?? string.Empty;
            _record.CarModel = CarModel ?? string.Empty;
            _record.CarColor = CarColor ?? string.Empty;
            _record.CarOwnerFirstName = CarOwnerFirstName ?? string.Empty;
            _record.CarOwnerSecondName = CarOwnerSecondName ?? string.Empty;
            _record.CarOwnerThirdName = CarOwnerThirdName ?? string.Empty;
            _record.AdditionalInfo = AdditionalInfo ?? string.Empty;
            return _record;
        }

        /// <summary>The record's groups are the selected ones.</summary>
        public void UpdateGroupsInRecord()
        {
            _record.Groups = Groups.Where(g => g.IsSelected).Select(g => g.GroupVm.CarGroup).ToList();
        }

        /// <summary>A snapshot of the fields and group choices, to put back with FillItemFromAnother.</summary>
        public CarDatabaseRecordVm GetCopy()
        {
            var copy = new CarDatabaseRecordVm(new CarRecord { Id = _record.Id }, Groups.Select(g => g.GroupVm.CarGroup).ToList(), IsSelected, IsEditable);
            copy.FillItemFromAnother(this);
            return copy;
        }

        public void FillItemFromAnother(CarDatabaseRecordVm other)
        {
            LicensePlateNumber = other.LicensePlateNumber;
            CarModel = other.CarModel;
            CarColor = other.CarColor;
            CarOwnerFirstName = other.CarOwnerFirstName;
            CarOwnerSecondName = other.CarOwnerSecondName;
            CarOwnerThirdName = other.CarOwnerThirdName;
            AdditionalInfo = other.AdditionalInfo;
            foreach (var group in Groups)
                group.IsSelected = other.Groups.Any(g => g.GroupVm.Id == group.GroupVm.Id && g.IsSelected);
        }

        private void FillFrom(CarRecord record)
        {
            LicensePlateNumber = record.LicensePlateNumber;
            CarModel = record.CarModel;
            CarColor = record.CarColor;
            CarOwnerFirstName = record.CarOwnerFirstName;
            CarOwnerSecondName = record.CarOwnerSecondName;
            CarOwnerThirdName = record.CarOwnerThirdName;
            AdditionalInfo = record.AdditionalInfo;
        }
    }

    /// <summary>A group in a list of groups to tick (a car's groups, a filter).</summary>
    internal class CarGroupComboWithCheckBoxesVm : ComboWithCheckBoxesItem
    {
        public CarGroupComboWithCheckBoxesVm(CarGroup group, bool isSelected, Color color)
            : base(group.Name)
        {
            GroupVm = new CarDatabaseGroupVm(group);
            IsSelected = isSelected;
            BackgroudColor = new SolidColorBrush(color);
        }

        public CarDatabaseGroupVm GroupVm { get; }
    }

    /// <summary>The groups editor of the car database window, over its view model; Activate is raised when it is shown.</summary>
    internal class CarDatabaseGroupsEditor : UserControl
    {
        public event System.Action Activate;

        public CarDatabaseGroupsEditor()
        {
            var groupList = new ListView { DisplayMemberPath = nameof(CarDatabaseGroupVm.Name) };
            groupList.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("GroupsEditorVm.Groups"));
            groupList.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("GroupsEditorVm.SelectedCarGroup"));
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (var (caption, command) in new[] { ("+", "AddGroupCommand"), ("Edit", "EditGroupCommand"), ("-", "DeleteGroupCommand"), ("Save", "SaveGroupCommand"), ("Cancel", "CancelEditingCommand") })
            {
                var button = new Button { Content = caption, MinWidth = 30, Margin = new System.Windows.Thickness(0, 0, 4, 4) };
                button.SetBinding(Button.CommandProperty, new Binding("GroupsEditorVm." + command));
                buttons.Children.Add(button);
            }
            var root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            root.Children.Add(buttons);
            root.Children.Add(groupList);
            Content = root;
            SetBinding(VisibilityProperty, new Binding(nameof(CarDatabaseVm.IsInGroupEditingMode)) { Converter = new System.Windows.Controls.BooleanToVisibilityConverter() });
            IsVisibleChanged += (s, e) =>
            {
                if ((bool)e.NewValue)
                    Activate?.Invoke();
            };
        }
    }
}
