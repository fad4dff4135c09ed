/*
 * Edits the stored settings of a scheduled face report: a recognized-faces-only flag and a set of
 * face groups. The constructor copies the flag from the stored settings and fills the checkable
 * group list by loading every group from the remote provider, checking those already stored.
 * GetReportSettings builds a new settings object from the current flag and the checked groups.
 * _unloadedGroups carries the stored selection from InitGroups to GetReportSettings when loading
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Gardalor.ScheduledReports;
using CommonTools.ScheduledReports;
using FaceRecognition.Client.Common;
using FaceRecognition.Client.FaceDatabase;
using FaceRecognition.Common;
using FaceRecognition.Settings;
using GUISDK;
using Localization.Strings;

namespace FaceRecognition.Client.ScheduledReports
{
	/// <summary>
	/// Настройки для плагина распознавания фиц
	/// </summary>
	internal partial class ScheduledReportSettingsControl : UserControl, IScheduledReportSettingsControl
	{
		private readonly IFaceContext _faceContext;
		/// <summary>
		/// Null unless InitGroups failed to load the groups.
		/// </summary>
		private ICollection<FaceGroup> _unloadedGroups;
		public IScheduledReportCapability Capability { get; }

		public static readonly DependencyProperty GroupsProperty = DependencyProperty.Register("Groups",
			typeof(ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm>),
			typeof(ScheduledReportSettingsControl), new PropertyMetadata(null));

		public ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm> Groups
		{
			get { return (ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm>) GetValue(GroupsProperty); }
			set { SetValue(GroupsProperty, value); }
		}

		public static readonly DependencyProperty ShowOnlyRecognizedFacesProperty =
			DependencyProperty.Register("ShowOnlyRecognizedFaces",
				typeof(bool), typeof(ScheduledReportSettingsControl), new PropertyMetadata(false));

		public bool ShowOnlyRecognizedFaces
		{
			get { return (bool) GetValue(ShowOnlyRecognizedFacesProperty); }
			set { SetValue(ShowOnlyRecognizedFacesProperty, value); }
		}

		public event Action<IScheduledReportCapability> CapabilityChanged;
		public event Action SettingsChanged;

		public ScheduledReportSettingsControl(
			IFaceContext faceContext, 
			FaceRecognitionScheduledReportSettings reportSettings, 
			IScheduledReportCapability scheduledReportCapability)
		{
			InitializeComponent();

			_faceContext = faceContext;
			Capability = scheduledReportCapability;

			ShowOnlyRecognizedFaces = reportSettings.ShowOnlyRecognizedFaces;
			// Set before InitGroups, so Groups is not null even when loading fails.
			Groups = new ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm>();
			InitGroups(reportSettings.Groups);
		}

		public IScheduledReportSettings GetReportSettings()
		{
			var selectedGroups = new List<FaceGroup>();

			// Only groups the user checked are saved, or the stored groups if loading failed;
			// an empty list is stored when none are checked.
			if (_unloadedGroups != null)
				selectedGroups.AddRange(_unloadedGroups);
			foreach (var group in Groups)
			{
				if (group.IsSelected)
				{
					FaceGroup faceGroup = group.Group.Group;
					selectedGroups.Add(faceGroup);
				}
			}

			// A new settings object is built on each call; the control keeps no saved result.
			return new FaceRecognitionScheduledReportSettings(ShowOnlyRecognizedFaces, selectedGroups);
		}

		/// <summary>
		/// The report period is not used by this control.
		/// </summary>
		public void SetReportPeriod(int periodCount, PeriodType periodType)
		{
		}

		private void InitGroups(ICollection<FaceGroup> selectedGroups)
		{
			try
			{
				var itemsSource = new ComboWithCheckBoxesItems<FaceGroupComboWithCheckBoxesVm>();
				// Task.Run moves the async call onto the thread pool, and Result blocks the
				// constructor until the groups arrive. A failure surfaces as an
				// AggregateException, which the catch below takes.
				foreach (var faceGroup in System.Threading.Tasks.Task.Run(() => _faceContext.RemoteProvider.GetGroupsAsync()).Result)
				{
					// Contains uses FaceGroup equality, so a stored group is checked only if it
					// equals a group returned by the provider.
					bool isSelected = selectedGroups.Contains(faceGroup);
					itemsSource.Add(new FaceGroupComboWithCheckBoxesVm(
						faceGroup,
						isSelected,
						BrushColorIntConverterHelper.GetColorFromInt(faceGroup.Color)));
				}
				// If loading fails, Groups keeps the empty list set in the constructor, the
				// stored selection is kept for saving and the error is logged.
				Groups = itemsSource;
			}
			catch (Exception e)
			{
				_unloadedGroups = selectedGroups;
				LogManager.LogException(e, "ReportSettings-InitGroups");
			}
		}
	}
}
