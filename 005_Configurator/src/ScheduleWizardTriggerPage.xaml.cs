/*
 * Lets the user choose when a scheduled task runs: once, every N days, every N weeks on chosen
 * weekdays, on chosen months and days of the month, or at a fixed interval. Initialize loads an
 * existing task into the controls and checks the radio button for its kind. Apply builds a new
 * task of the chosen kind, carries over the name, description and actions, and then sets the start
 * time and the run-late flag. The event handlers show the settings panel for the chosen mode and
 * rerun a Check method, which writes parentWizard.CanGoNextPage so the wizard's Next button
 * follows the current input.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;
using Gardalor.Action_;
using Gardalor.GUI;
using Gardalor.Schedule;
using Localization.Strings;
using MessageBox = System.Windows.MessageBox;
using TriggerPageStrings = Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for ScheduleWizardTriggerPage.xaml
    /// </summary>
	public partial class ScheduleWizardTriggerPage : UserControl, IScheduleWizardPage
	{
		/// <summary>
		/// Wizard contained this page.
		/// </summary>
		private ScheduleWizard parentWizard;

		/// <summary>
		/// Fills the month combo with twelve items in calendar order, so January sits at index 0.
		/// Fills the day combo with the numbers 1 to 31 plus a final last-day item at index 31.
		/// Initialize and Apply both depend on this order, mapping value n to index n-1.
		/// </summary>
		public ScheduleWizardTriggerPage()
		{
			InitializeComponent();

			ComboWithCheckBoxesItems monthItems = new ComboWithCheckBoxesItems();
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.January));
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.February));
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.March));
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.April));
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.May));
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.June));
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.Jule));
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.August));
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.September));
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.October));
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.November));
			monthItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.December));
			monthSelectorBox.ItemsSource = monthItems;
			
			ComboWithCheckBoxesItems dayItems = new ComboWithCheckBoxesItems();
			// The titles are plain digits so that Apply can parse them back to day numbers. The
			// last-day title does not parse and is stored as 32 instead.
			for (int i = 1; i < 32; i++)
                    dayItems.Add(new ComboWithCheckBoxesItem(i.ToString()));
			dayItems.Add(new ComboWithCheckBoxesItem(TriggerPageStrings.LastMonth));
			daySelectorBox.ItemsSource = dayItems;
		}

		public void Initialize(ScheduleWizard parent, SecChannel chDef, IActionHost actionHost, ScheduledTask initTask)
		{
			// Must be assigned before the Check calls below, because they set CanGoNextPage only
			// when parentWizard is non-null.
			this.parentWizard = parent;
			// The control shows UTC and the task stores local time. Apply converts back with
			// ToLocalTime, so loading and saving round-trips the value.
			startDateTime.Value = initTask.LocalStartDateTime.ToUniversalTime();
			runEventAfteTimeBox.IsChecked = initTask.RunEvenAfterTime;

			if (initTask is ScheduledOnceOnlyTask)
			{
				onceRadioButton.IsChecked = true;
				CheckOnceSettings();
			}
			else
			if (initTask is ScheduledEveryDayTask)
			{
				everydayNumBox.Text = ((ScheduledEveryDayTask)initTask).DayInterval.ToString();
				everydayRadioButton.IsChecked = true;
				CheckEveryDaySettings();
			}
			else
			if (initTask is ScheduledEveryWeekTask)
			{
				everyweekNumBox.Text = ((ScheduledEveryWeekTask)initTask).WeekInterval.ToString();
				everyweekRadioButton.IsChecked = true;

				// Each weekday in the task ticks its matching checkbox. Weekdays that are not
				// listed keep their current state.
				List<DayOfWeek> dayList = ((ScheduledEveryWeekTask)initTask).GetDaysList();
				foreach (DayOfWeek day in dayList)
				{
					switch (day)
					{
						case DayOfWeek.Monday:
							{
								mondayCheckBox.IsChecked = true;
							}break;

						case DayOfWeek.Tuesday:
							{
								tuesdayBox.IsChecked = true;
							}break;

						case DayOfWeek.Wednesday:
							{
								wednesdayBox.IsChecked = true;
							}break;

						case DayOfWeek.Thursday:
							{
								thursdayBox.IsChecked = true;
							}break;

						case DayOfWeek.Friday:
							{
								fridayBox.IsChecked = true;
							}break;

						case DayOfWeek.Saturday:
							{
								saturdayBox.IsChecked = true;
							}break;

						case DayOfWeek.Sunday:
							{
								sundayBox.IsChecked = true;
							}break;
					}
				}
				// Revalidates once after all the boxes are set. Setting IsChecked from code does
				// not raise Click, so dayCheckBox_Click does not run here.
				CheckEveryWeekSettings();
			}
			else
			if (initTask is ScheduledEveryMonthTask)
			{
				everymonthRadioButton.IsChecked = true;

				ComboWithCheckBoxesItems monthItems = (ComboWithCheckBoxesItems)monthSelectorBox.ItemsSource;
				foreach (int monthIndex in ((ScheduledEveryMonthTask)initTask).GetMonthList())
				{
					// Months are 1-based, so month 1 maps to index 0 and month 12 to index 11.
					monthItems[monthIndex - 1].IsSelected = true;
				}
				monthSelectorBox.ItemsSourceUpdated();

				ComboWithCheckBoxesItems dayItems = (ComboWithCheckBoxesItems)daySelectorBox.ItemsSource;
				foreach (int dayIndex in ((ScheduledEveryMonthTask)initTask).GetDaysList())
				{
					// Day 5 maps to index 4, and the stored value 32 maps to index 31, the
					// last-day item.
					dayItems[dayIndex - 1].IsSelected = true;
				}
				daySelectorBox.ItemsSourceUpdated();

				CheckEveryMonthSettings();
			}
			else
			if (initTask is ScheduledByIntervalTask)
			{
				intervalRadioButton.IsChecked = true;
				// The combo index is the integer value of IntervalUnit, and Apply casts it back
				// the same way, so the combo items must stay in enum order.
				cbMeasureType.SelectedIndex = (int)(((ScheduledByIntervalTask)initTask).Unit);
				tbRunInterval.Text = ((ScheduledByIntervalTask)initTask).Interval.ToString();
				CheckRunByIntervalSettings();
			}
		}

		/// <summary>
		/// Replaces outTask through ref with a new object of the chosen kind, so the caller sees
		/// the new instance. If no radio button is checked, the task keeps its type and only the
		/// start time and run-late flag change. int.Parse and UInt32.Parse throw on text that does
		/// not parse, while the Check methods allow Next only when the text parses.
		/// </summary>
		public void Apply(ref ScheduledTask outTask)
		{
			if (onceRadioButton.IsChecked == true)
				outTask = new ScheduledOnceOnlyTask(outTask.TaskName, outTask.TaskDescription) { Actions = outTask.Actions };
			else
			if (everydayRadioButton.IsChecked == true)
				outTask = new ScheduledEveryDayTask(outTask.TaskName, outTask.TaskDescription) { DayInterval = int.Parse(everydayNumBox.Text), Actions = outTask.Actions };
			else
			if (everyweekRadioButton.IsChecked == true)
			{
				// Days are added in Monday-to-Sunday order, whatever order the user ticked them
				// in.
				ScheduledEveryWeekTask neTask = new ScheduledEveryWeekTask(outTask.TaskName, outTask.TaskDescription) { WeekInterval = int.Parse(everyweekNumBox.Text) };
				if (mondayCheckBox.IsChecked == true)
					neTask.AddDay(DayOfWeek.Monday);
				if (tuesdayBox.IsChecked == true)
					neTask.AddDay(DayOfWeek.Tuesday);
				if (wednesdayBox.IsChecked == true)
					neTask.AddDay(DayOfWeek.Wednesday);
				if (thursdayBox.IsChecked == true)
					neTask.AddDay(DayOfWeek.Thursday);
				if (fridayBox.IsChecked == true)
					neTask.AddDay(DayOfWeek.Friday);
				if (saturdayBox.IsChecked == true)
					neTask.AddDay(DayOfWeek.Saturday);
				if (sundayBox.IsChecked == true)
					neTask.AddDay(DayOfWeek.Sunday);
				neTask.Actions = outTask.Actions;
				outTask = neTask;
			}
			else
			if (everymonthRadioButton.IsChecked == true)
			{
				ScheduledEveryMonthTask neTask = new ScheduledEveryMonthTask(outTask.TaskName, outTask.TaskDescription);

				ComboWithCheckBoxesItems monthItems = (ComboWithCheckBoxesItems)monthSelectorBox.ItemsSource;
				// Index i becomes month i+1, so a selected index 11 adds month 12.
				for (int i = 0; i < monthItems.Count; i++)
				{
					if (monthItems[i].IsSelected)
						neTask.AddMonth(i + 1);
				}

				ComboWithCheckBoxesItems dayItems = (ComboWithCheckBoxesItems)daySelectorBox.ItemsSource;
				foreach (var item in dayItems)
				{
					if (item.IsSelected)
					{
						string txt = item.Title;
						int res;
						// A title of "31" adds 31. The last-day title fails TryParse and adds 32,
						// which Initialize maps back to index 31.
						neTask.AddDay(Int32.TryParse(txt, out res) ? res : 32);
					}
				}
				neTask.Actions = outTask.Actions;
				outTask = neTask;
			}
			else
			if (intervalRadioButton.IsChecked == true)
			{
				ScheduledByIntervalTask neTask = new ScheduledByIntervalTask(outTask.TaskName, outTask.TaskDescription) { Unit = (ScheduledByIntervalTask.IntervalUnit)cbMeasureType.SelectedIndex, Interval = UInt32.Parse(tbRunInterval.Text) };
				neTask.Actions = outTask.Actions;
				outTask = neTask;
			}

			// Requires a date to be set, because reading Value from an empty nullable throws
			// InvalidOperationException.
			outTask.LocalStartDateTime = startDateTime.Value.Value.ToLocalTime();
			outTask.RunEvenAfterTime = runEventAfteTimeBox.IsChecked == true;
		}

		/// <summary>
		/// Each mode handler makes only its own panel visible and then revalidates for that mode.
		/// </summary>
		private void everydayRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			everydaySettingsPanel.Visibility = Visibility.Visible;
			everyweekSettingsPanel.Visibility = Visibility.Hidden;
			everymonthSettingsPanel.Visibility = Visibility.Hidden;
			byintervalSettingsPanel.Visibility = Visibility.Hidden;
			CheckEveryDaySettings();
		}

		private void everyweekRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			everydaySettingsPanel.Visibility = Visibility.Hidden;
			everyweekSettingsPanel.Visibility = Visibility.Visible;
			everymonthSettingsPanel.Visibility = Visibility.Hidden;
			byintervalSettingsPanel.Visibility = Visibility.Hidden;
			CheckEveryWeekSettings();
		}

		private void everymonthRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			everydaySettingsPanel.Visibility = Visibility.Hidden;
			everyweekSettingsPanel.Visibility = Visibility.Hidden;
			everymonthSettingsPanel.Visibility = Visibility.Visible;
			byintervalSettingsPanel.Visibility = Visibility.Hidden;
			CheckEveryMonthSettings();
		}

		/// <summary>
		/// The once mode has no extra settings, so all four panels are hidden.
		/// </summary>
		private void onceRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			everydaySettingsPanel.Visibility = Visibility.Hidden;
			everyweekSettingsPanel.Visibility = Visibility.Hidden;
			everymonthSettingsPanel.Visibility = Visibility.Hidden;
			byintervalSettingsPanel.Visibility = Visibility.Hidden;
			CheckOnceSettings();
		}

		private void everydayNumBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			CheckEveryDaySettings();
		}

		/// <summary>
		/// Running once needs no further input, so Next is always allowed.
		/// </summary>
		private void CheckOnceSettings()
		{
			if (parentWizard != null)
				parentWizard.CanGoNextPage = true;
		}

		private void CheckEveryDaySettings()
		{
			int dayInterval;
			// Only checks that the text parses as an int. Zero or negative values still allow
			// Next.
			if (parentWizard != null)
				parentWizard.CanGoNextPage = int.TryParse(everydayNumBox.Text, out dayInterval);
		}

		private void CheckEveryWeekSettings()
		{
			int weekInterval;
			if (parentWizard != null)
				parentWizard.CanGoNextPage = (sundayBox.IsChecked.Value || mondayCheckBox.IsChecked.Value || tuesdayBox.IsChecked.Value || wednesdayBox.IsChecked.Value || thursdayBox.IsChecked.Value || fridayBox.IsChecked.Value || saturdayBox.IsChecked.Value) && int.TryParse(everyweekNumBox.Text, out weekInterval);
		}

		private void CheckRunByIntervalSettings()
		{
			if (parentWizard != null)
			{
				UInt32 value;
				// Rejects empty text, non-numeric text and zero before any scaling is applied.
				if (String.IsNullOrEmpty(tbRunInterval.Text) || (!UInt32.TryParse(tbRunInterval.Text, out value)) || (value == 0))
					parentWizard.CanGoNextPage = false;
				else
				{
					// Scales the value to the unit at index 0: times 60 for index 1 and times 3600
					// for index 2. For example, 2 at index 2 gives 7200.
					if (cbMeasureType.SelectedIndex == 1)//Minutes
						value *= 60;
					else if (cbMeasureType.SelectedIndex == 2)//Hours
						value *= 3600;

                    // Allows Next only for scaled values from 5 to 999999. For example, 3 at index
                    // 0 is rejected, 2 hours (7200) passes, and 20000 minutes (1,200,000) is
                    // rejected.
                    parentWizard.CanGoNextPage = ((value < 1000000)&&(value > 4));
				}
			}
		}

		private void CheckEveryMonthSettings()
		{
			// Next needs at least one selected month and at least one selected day. The month list
			// is checked first and its failure returns early.
			ComboWithCheckBoxesItems monthItems = monthSelectorBox.ItemsSource as ComboWithCheckBoxesItems;
			bool wasMonthSelected = false;
			foreach (ComboWithCheckBoxesItem item in monthItems)
			{
				if (item.IsSelected)
				{
					wasMonthSelected = true;
					break;
				}
			}
			if (!wasMonthSelected)
			{
				if (parentWizard != null)
					parentWizard.CanGoNextPage = false;
				return;
			}

			ComboWithCheckBoxesItems dayItems = daySelectorBox.ItemsSource as ComboWithCheckBoxesItems;
			foreach (ComboWithCheckBoxesItem item in dayItems)
			{
				if (item.IsSelected)
				{
					if (parentWizard != null)
						parentWizard.CanGoNextPage = true;
					return;
				}
			}

			// Reached only when a month is selected but no day is.
			parentWizard.CanGoNextPage = false;
		}

		private void everyweekNumBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			CheckEveryWeekSettings();
		}

		private void dayCheckBox_Click(object sender, RoutedEventArgs e)
		{
			CheckEveryWeekSettings();
		}

		/// <summary>
		/// Revalidates the monthly settings whenever the selector text changes.
		/// </summary>
		private void selectorBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			CheckEveryMonthSettings();
		}

		private void tbRunInterval_TextChanged(object sender, TextChangedEventArgs e)
		{
			CheckRunByIntervalSettings();
		}

		private void intervalRadioButton_Checked(object sender, RoutedEventArgs e)
		{
			byintervalSettingsPanel.Visibility = Visibility.Visible;
			everydaySettingsPanel.Visibility = Visibility.Hidden;
			everyweekSettingsPanel.Visibility = Visibility.Hidden;
			everymonthSettingsPanel.Visibility = Visibility.Hidden;
			CheckRunByIntervalSettings();
		}

		/// <summary>
		/// Changing the unit changes the scaling factor, so the same number can move into or out of
		/// the allowed range.
		/// </summary>
		private void cbMeasureType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			CheckRunByIntervalSettings();
		}
	}
}
