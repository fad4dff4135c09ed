/*
 * Shows a WPF dialog that edits one signal source's people-counting settings (minimum human
 * height, counting line, detection zone) and the counter-reset settings. The constructor copies
 * the incoming settings into private fields, builds the controls and pushes those values into
 * them. Control event handlers then write every change back into the same fields.
 * GetChannelSettings and GetGeneralSettings build fresh settings objects from the fields, so
 * callers read the results through them after the user finishes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using GUISDK.Themes;
using GUISDK.Helpers;
using System.Windows.Controls.Primitives;
using GUISDK;
using PeopleCounting3D.Common;
using PeopleCounting3D.Client;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace PeopleCounting3D.Client.GUI
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public sealed partial class SettingsWindow : Window
    {
        private readonly Guid _signalsourceId;

        /// <summary>
        /// Held at ten times the centimetre values of HumanHeightValues, e.g. 1500 for H150Cm.
        /// </summary>
        private short _minHumanHeight;

        private Point _linePoint1;
        private Point _linePoint2;

        private ZoneBase _zone;
        private bool _usingManualZoneSetup;

        private DateTime _zeroCountingTime;
        private CounterResetPeriod _counterResetPeriod;
        private bool _useReset;

        public SettingsWindow(Guid signalsourceId, ChannelSpecificSettings channelSettings, GeneralSettings generalSettings)
        {
            // The id is kept because the zone editor is initialized with it after
            // InitializeComponent.
            _signalsourceId = signalsourceId;
            
            // The fields are filled before InitializeComponent so that values pushed into controls
            // later come from the loaded settings.
            InitializeParameters(channelSettings);
            InitializeGeneralSettings(generalSettings);
            InitializeComponent();
            lineEditor.PlayRecording(signalsourceId);
            lineEditor.LineSelector.SetPoints(_linePoint1, _linePoint2);
            // The handlers are attached only after SetPoints, so the fields first come from the
            // settings and later follow the user's drags.
            lineEditor.LineSelector.Point1.PropertyChanged += StartPointMoved;
            lineEditor.LineSelector.Point2.PropertyChanged += EndPointMoved;

            InitializeZoneEditor();
            // Turns the stored height back into an enum value, e.g. 1700 becomes H170Cm.
            minHeightComboBox.SelectedValue = GetEnumFromValue(_minHumanHeight);
            
            //Load the zone setup
            SetZoneType(_usingManualZoneSetup);
            SetMiscView(false);
            //Load the enum descriptions
            foreach (CounterResetPeriodType resetType in Enum.GetValues(typeof(CounterResetPeriodType)))
            {
                // Items are added in Enum.GetValues order, and LoadResetTypeSetting and
                // CounterResetTypeComboBox_OnSelectionChanged depend on a combo index matching the
                // enum's integer value.
                resetPeriodComboBox.Items.Add(resetType.GetLocalizedDescription());
            }

            // The time is stored in UTC and shown in local time, and ButtonApplyZeroTime_OnClick
            // converts it back.
            DateTimeSelector1.DateTimeLocal = _zeroCountingTime.ToLocalTime();
            LoadResetTypeSetting(_counterResetPeriod);

            EnableResetsCheckbox.IsChecked = _useReset;
        }

        public ChannelSpecificSettings GetChannelSettings()
        {
            // In automatic mode the zone is dropped from the result, even though the editor always
            // holds one.
            if (!_usingManualZoneSetup)
            {
                _zone = null;
            }

            return new ChannelSpecificSettings(_minHumanHeight,_linePoint1,_linePoint2,_zone);
        }

        public GeneralSettings GetGeneralSettings()
        {
            return new GeneralSettings(_zeroCountingTime, _counterResetPeriod, _useReset);
        }

        #region Reset Functions

        private void LoadResetTypeSetting(CounterResetPeriod resetConfig)
        {
            // Requires the reset types to be numbered 0, 1, 2 and so on, in the order their items
            // were added.
            int i = (int)resetConfig.RpType;
            resetPeriodComboBox.SelectedIndex = i;
        }
    
        #endregion

        private static HumanHeightValues GetEnumFromValue(double heightMeters)
        {
            // Integer division truncates before the scaling, e.g. 1580 / 100 = 15, times 10 = 150,
            // giving H150Cm. A result outside the enum, such as 180 from 1800, falls back to
            // H150Cm.
            int i = (int)heightMeters / 100 * 10;
            return typeof(HumanHeightValues).IsEnumDefined(i) ? (HumanHeightValues)i : HumanHeightValues.H150Cm;
        }

        #region Zone Editor

        private void SetZoneType(bool manual)
        {
            if (manual)
            {
                manualZoneRadio.IsChecked = true;
            }
            else
            {
                autoZoneRadio.IsChecked = true;
            }
        }

        #endregion

        private void SetMiscView(bool show)
        {
            if (show)
            {
                toggleMiscButton.Content = Localization.Strings.GUI.Tracker.PCSettingsControl.HideMiscSettings;
                TabExpertSettings.Visibility = Visibility.Visible;
                miscSettingsBorder.Visibility = Visibility.Visible;
                contentPanel.Background = StyleDictionary.MainGrayBackgroundBrush;
                settingsStack.Margin = new Thickness(60, 20, 60, 20);
            }
            else
            {
                toggleMiscButton.Content = Localization.Strings.GUI.Tracker.PCSettingsControl.ShowMiscSettings;
                TabExpertSettings.Visibility = Visibility.Collapsed;
                miscSettingsBorder.Visibility = Visibility.Collapsed;
                contentPanel.Background = StyleDictionary.WhiteBrush;
                settingsStack.Margin = new Thickness(30, 20, 30, 20);
            }
        }

        private void InitializeZoneEditor()
        {
            Binding b = new Binding("ZonesList") { Mode = BindingMode.TwoWay, Source = this };
            ZoneEditor.SetBinding(ZoneEditorBrush.ZoneListProperty, b);

            // With no loaded zone, a default zone is created so the editor always has one to show.
            // This zone is kept even when automatic setup is chosen.
            if (_zone == null)
            {
                _zone = new ZoneBase(40, 30);
            }
            // The collection holds the _zone instance itself, which GetChannelSettings later
            // returns.
            ObservableCollection<ZoneBase> bases = new ObservableCollection<ZoneBase> { _zone }; 

            ZoneEditor.Initialize(_signalsourceId, bases);
        }

        private void InitializeParameters(ChannelSpecificSettings settings)
        {
            _minHumanHeight = settings.MinHumanHeight;
            _linePoint1 = settings.LinePoint1;
            _linePoint2 = settings.LinePoint2;
            if (settings.Zone != null)
            {
                // The zone is rebuilt from the incoming zone's map.
                _zone = new ZoneBase(settings.Zone.Map);
            }

            _usingManualZoneSetup = settings.UsingManualZoneSetup;
        }

        private void InitializeGeneralSettings(GeneralSettings settings)
        {
            _zeroCountingTime = settings.ZeroCountingTime;
            _counterResetPeriod = settings.ResetPeriod;
            _useReset = settings.UseReset;
        }

        private void StartPointMoved(object sender, PropertyChangedEventArgs e)
        {
            _linePoint1 = lineEditor.LineSelector.Point1.GetPoint();
        }

        private void EndPointMoved(object sender, PropertyChangedEventArgs e)
        {
            _linePoint2 = lineEditor.LineSelector.Point2.GetPoint();
        }

        private void MinHumanHeightValue_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb?.SelectedItem != null)
            {
                // The selected enum is unboxed to its centimetre value and scaled by ten, e.g.
                // H160Cm gives 1600.
                _minHumanHeight = (short)((int) cb.SelectedItem * 10);
            }
        }

        private void SettingsWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            System.Windows.Forms.Screen scr = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            System.Drawing.Rectangle scrRec = scr.WorkingArea;
            // If the right edge passes the working area, the window is centred horizontally. For
            // example, with a work area 1920 wide starting at 0, a width of 1000 and Left at 1200,
            // the right edge reaches 2200, so Left becomes (1920 - 1000) / 2 = 460.
            if (Left + e.NewSize.Width > scrRec.Right)
            {
                Left = (scrRec.Width - e.NewSize.Width) / 2 + scrRec.Left;
            }

            if (Top + e.NewSize.Height > scrRec.Bottom)
            {
                Top = (scrRec.Height - e.NewSize.Height) / 2 + scrRec.Top;
            }

            if (scr.WorkingArea.Height < this.Height)
            {
                // When the window is taller than the work area, the grid is capped at one and a
                // half times the work-area height, e.g. 1560 for 1040.
                settingsGrid.MaxHeight = scr.WorkingArea.Height * 3 / 2d;
            }
        }

        private void ButtonShowHideMiscSettings_OnClick(object sender, RoutedEventArgs e)
        {
            // Shows the expert settings when they are collapsed and hides them otherwise.
            SetMiscView(TabExpertSettings.Visibility == Visibility.Collapsed);
        }

        private void ButtonReset_OnClick(object sender, RoutedEventArgs e)
        {
            lineEditor.LineSelector.Reset();
        }

        private void RadioButtonZone_OnChecked(object sender, RoutedEventArgs e)
        {
            // Every sender other than the manual radio counts as automatic. Hidden keeps the
            // editor's layout space, so the window does not resize.
            if (object.Equals(sender, manualZoneRadio) )
            {
                ZoneEditor.Visibility = Visibility.Visible;
                _usingManualZoneSetup = true;
            }
            else
            {
                ZoneEditor.Visibility = Visibility.Hidden;
                _usingManualZoneSetup = false;
            }
        }

        private void CounterResetTypeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new period is built from the selected type alone.
            _counterResetPeriod = new CounterResetPeriod((CounterResetPeriodType) resetPeriodComboBox.SelectedIndex);
        }

        private void EnableResetsCheckbox_OnChecked(object sender, RoutedEventArgs e)
        {
            _useReset = true;
        }
        private void EnableResetsCheckbox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            _useReset = false;
        }

        private void ButtonApplyZeroTime_OnClick(object sender, RoutedEventArgs e)
        {
            // The zero time changes only when this button is clicked. Edits in the selector are
            // ignored until then.
            _zeroCountingTime = DateTimeSelector1.DateTimeLocal.ToUniversalTime();
        }
    }
}
