using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GUISDK;
using Gardalor.Primitives;
using HeatMaps.GUI.Report;

public partial class HeatMapsReportSettingsView : UserControl
{
	static readonly DateTime _utcNow = DateTime.UtcNow;
	static readonly DateTime _utcHourAgo = _utcNow.AddHours(-1);

	public static readonly DependencyProperty StartUtcProperty =
		DependencyProperty.Register(
			"StartUtc",
			typeof(DateTime),
			typeof(HeatMapsReportSettingsView),
			new PropertyMetadata(_utcHourAgo,
				OnStartUtcChanged)
			);

	public static readonly DependencyProperty EndUtcProperty =
		DependencyProperty.Register(
			"EndUtc",
			typeof(DateTime),
			typeof(HeatMapsReportSettingsView),
			new PropertyMetadata(_utcNow,
				OnEndUtcChanged)
			);

	private static readonly DependencyProperty NeedToSpecifyProperty =
		DependencyProperty.Register(
			"NeedToSpecify",
			typeof(bool),
			typeof(HeatMapsReportSettingsView),
			new PropertyMetadata(false, null)
			);

	private static void OnStartUtcChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var user = d as HeatMapsReportSettingsView;

		var newDate = (DateTime)e.NewValue;
		if (user != null)
		{
			user.ChangeNeedToSpecify(newDate, user.EndUtc);
		}
	}

	private static void OnEndUtcChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var user = d as HeatMapsReportSettingsView;

		var newDate = (DateTime)e.NewValue;
		if (user != null)
		{
			user.ChangeNeedToSpecify(user.StartUtc, newDate);
		}
	}

	public HeatMapsReportSettingsView(HeatMapsReportSettingsViewModel d)
	{
		var utcNow = DateTime.UtcNow;
		SetCurrentValue(StartUtcProperty, utcNow.AddHours(-1));
		SetCurrentValue(EndUtcProperty, utcNow);
		InitializeComponent();
		DataContext = d;
		d.DaysOfWeekCombo = SelectableObjectDayOfWeek.DefaultDaysOfWeekCombo;
	}

	public DateTime StartUtc
	{
		get { return (DateTime)GetValue(StartUtcProperty); }
		set { SetValue(StartUtcProperty, value); }
	}

	public DateTime EndUtc
	{
		get { return (DateTime)GetValue(EndUtcProperty); }
		set { SetValue(EndUtcProperty, value); }
	}

	public bool NeedToSpecify
	{
		get { return (bool)GetValue(NeedToSpecifyProperty); }
		set { SetValue(NeedToSpecifyProperty, value); }
	}

	private void ChangeNeedToSpecify(DateTime startUtc, DateTime endUtc)
	{
		var needToSpecify = endUtc - startUtc;
	    NeedToSpecify = (needToSpecify > new TimeSpan(0)) && (needToSpecify > TimeSpan.FromDays(1));
	}
}
