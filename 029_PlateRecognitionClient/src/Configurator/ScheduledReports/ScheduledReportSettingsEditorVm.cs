/*
 * Holds checkable lists of car groups and travel directions for a scheduled plate report.
 * Initialize must run before anything else: it stores the car context, then fills the group list
 * from the remote provider and the direction list from every Directions value. In both lists the
 * saved entries are marked selected. GetReportSettings reads the checked items back into a new
 * PlateScheduledReportSettings. Loading groups blocks the caller until the remote request
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoVPRSPlugin;
using AutoVPRSPlugin.Core.Events;
using GUISDK;
using GUISDK.Helpers;
using PlateRecognition.Client.CarDatabase;
using PlateRecognition.Client.Common;
using PlateRecognition.Client.Report;
using PlateRecognition.Common;

namespace PlateRecognition.Client.Configurator.ScheduledReports;

internal sealed class ScheduledReportSettingsEditorVm : BaseViewModel
{
    /// <summary>
    /// Stays null until Initialize; InitializeGroups needs it for the remote provider.
    /// </summary>
    private ICarContext _carContext = null!;

    public void Initialize(ICarContext carContext, PlateScheduledReportSettings autoNumbersReportSettings)
    {
        _carContext = carContext;

        InitializeGroups(autoNumbersReportSettings.Groups);
        InitializeDirections(autoNumbersReportSettings.DirectionForPlateNumbers);
    }

    public ComboWithCheckBoxesItems<CarGroupComboWithCheckBoxesVm> FilterGroups
    {
        get => NotifyPropertyGet(() => FilterGroups);
        set => NotifyPropertySet(() => FilterGroups, value);
    }

    public ComboWithCheckBoxesItems<CarDirectionComboWithCheckBoxesVm> FilterDirections
    {
        get => NotifyPropertyGet(() => FilterDirections);
        set => NotifyPropertySet(() => FilterDirections, value);
    }

    public ScheduledReportSettingsEditorVm()
    {
        // Pre-created so the fallback in InitializeGroups has a list to add the saved groups to.
        FilterGroups = new ComboWithCheckBoxesItems<CarGroupComboWithCheckBoxesVm>();
    }

    private void InitializeGroups(IReadOnlyCollection<CarGroup> groups)
    {
        try
        {
            var carGroups = new ComboWithCheckBoxesItems<CarGroupComboWithCheckBoxesVm>();
            // The async call runs on a thread pool thread and Result blocks until it ends; a
            // failure surfaces as an AggregateException caught below.
            foreach (var carGroup in Task.Run(()=> _carContext.RemoteProvider.GetGroupsAsync()).Result)
            {
                // Matching is by Id, so a saved group with Id 5 checks the remote group with Id 5,
                // and a saved group missing remotely is dropped.
                var isSelected = groups.Any(group => carGroup.Id == group.Id);

                var carGroupVM = new CarGroupComboWithCheckBoxesVm(carGroup, isSelected, carGroup.Color.GetColorFromInt());
                carGroups.Add(carGroupVM);
            }

            // Assigned only after a full load; on error FilterGroups gets the saved groups, checked.
            FilterGroups = carGroups;
        }
        catch (Exception ex)
        {
            PlateRecognitionCommon.Logger.LogException(ex, "ReportSettings-InitGroups");
            // These are added to the existing FilterGroups instance, so any items already in it
            // remain.
            foreach (var group in groups)
                FilterGroups.Add(new CarGroupComboWithCheckBoxesVm(group, true, group.Color.GetColorFromInt()));
        }
    }

    public IEnumerable<Directions> Directions => Enum.GetValues(typeof(Directions)).Cast<Directions>();

    private void InitializeDirections(IEnumerable<Directions> directions)
    {
        try
        {
            var carDirections = new ComboWithCheckBoxesItems<CarDirectionComboWithCheckBoxesVm>();
            // Materialized once so Contains does not re-enumerate the source for each enum value.
            var defaultStates = directions as IList<Directions> ?? directions.ToList();
            foreach (var direction in Directions)
            {
                // With saved directions {A}, value A is checked and every other value is listed
                // unchecked.
                var isSelected = defaultStates.Contains(direction);
                var carDirection = new CarDirectionComboWithCheckBoxesVm((int) direction) { IsSelected = isSelected };
                carDirections.Add(carDirection);
            }

            FilterDirections = carDirections;
        }
        catch (Exception ex)
        {
            // On failure FilterDirections is not assigned, so it keeps whatever it held before.
            PlateRecognitionCommon.Logger.LogException(ex, "ReportSettings-InitDirections");
        }
    }

    /// <summary>
    /// Returns only checked items. If the groups could not be loaded, the saved ones come back.
    /// </summary>
    public PlateScheduledReportSettings GetReportSettings()
    {
        var selectedGroups = new List<CarGroup>();
        foreach (var item in FilterGroups)
        {
            if (item.IsSelected)
            {
                selectedGroups.Add(item.GroupVm.CarGroup);
            }
        }

        var directions = new List<Directions>();

        foreach (var direction in FilterDirections)
        {
            if (direction.IsSelected)
            {
                // Directions are stored as int in the item view model and cast back to the enum
                // here.
                directions.Add((Directions)direction.Direction);
            }
        }

        return new PlateScheduledReportSettings(selectedGroups, directions);
    }
}
