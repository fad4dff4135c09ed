/*
 * Shows heat map settings for one channel through a view model that holds both the channel and
 * general settings. The constructor fills the period and decay time combo boxes from their enums,
 * and the two getters read the edited settings back from the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;


using Gardalor;
using Gardalor.GUI;
using Gardalor.Analysis;
using HeatMaps.GUI;
using HeatMaps.Logic;

public partial class HeatMapSettingsWindow : Window
{
    private readonly HeatMapSettingsViewModel _heatMapSettingsViewModel;
    public HeatMapSettingsWindow(Guid channelId, HeatMapChannelSpecificSettings chanSettings,  HeatMapGeneralSettings globSettings, Gardalor.Analysis.ISettingsHost settingsHost)
    {
        this.InitializeComponent();
        _heatMapSettingsViewModel = new HeatMapSettingsViewModel(channelId, chanSettings, globSettings, settingsHost);
        this.DataContext = _heatMapSettingsViewModel;
        
        List<Gardalor.Analysis.TrackerNS.PeopleCountingReportPeriodDuration> peopleCountingReportPeriodDurations = 
            Enum.GetValues(typeof(Gardalor.Analysis.TrackerNS.PeopleCountingReportPeriodDuration)).Cast<Gardalor.Analysis.TrackerNS.PeopleCountingReportPeriodDuration>().ToList();
        // None is removed so it cannot be chosen as a report period.
        peopleCountingReportPeriodDurations?.Remove(Gardalor.Analysis.TrackerNS.PeopleCountingReportPeriodDuration.None);
        PeriodComboBox.ItemsSource = peopleCountingReportPeriodDurations;

        var heatMapDecayTimes = Enum.GetValues(typeof(HeatMapDecayTime)).Cast<HeatMapDecayTime>().ToList();
        DecayTimeComboBox.ItemsSource = heatMapDecayTimes;
    }

    public HeatMapGeneralSettings GetGeneralSettings()
    {
        // Both getters delegate to the view model, so they return whatever the bindings have
        // written into it.
        return _heatMapSettingsViewModel.receiveGeneralSettings();
    }

    public HeatMapChannelSpecificSettings GetChannelSettings()
    {
        return _heatMapSettingsViewModel.GetChannelSettings();
    }
}
