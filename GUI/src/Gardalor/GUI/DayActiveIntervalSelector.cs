using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Gardalor.Config;
using DayStrings = Localization.Strings.GUI.DayActiveIntervalSelector;

namespace Gardalor.GUI
{
    /// <summary>
    /// One day of a week's schedule as a row of <see cref="Cnt"/> equal slots (from midnight), each painted in its
    /// status's colour. A click on a slot sets it to <see cref="ActiveStatus"/>, or back to
    /// <see cref="DefaultStatus"/> when it already has that status; the day is then written to
    /// <see cref="SelectedInterval"/> and <see cref="OnChanged"/> is raised.
    /// </summary>
    public class DayActiveIntervalSelector : UserControl, IDisposable
    {
        /// <summary>The names of the days, Monday first (index 0), as the week's schedule counts them.</summary>
        public static class DaysTranscription
        {
            public static string GetTranscriptionByIndex(int index)
            {
                switch (index)
                {
                    case 0: return DayStrings.Monday;
                    case 1: return DayStrings.Tuesday;
                    case 2: return DayStrings.Wednesday;
                    case 3: return DayStrings.Thursday;
                    case 4: return DayStrings.Friday;
                    case 5: return DayStrings.Saturday;
                    default: return DayStrings.Sunday;
                }
            }
        }

        private const int SlotsCount = 48;

        private readonly TextBlock _caption = new TextBlock { Width = 90, VerticalAlignment = VerticalAlignment.Center };
        private readonly Rectangle[] _slots = new Rectangle[SlotsCount];
        private readonly SelectedStatus[] _statuses = new SelectedStatus[SlotsCount];
        private DayIntervals _selectedInterval = new DayIntervals();

        public DayActiveIntervalSelector()
        {
            ActiveStatus = SelectedStatus.Selected;
            DefaultStatus = SelectedStatus.NotSelected;
            var slotsGrid = new UniformGrid { Rows = 1, Columns = SlotsCount };
            for (var i = 0; i < SlotsCount; i++)
            {
                var slot = new Rectangle { Height = 20, Margin = new Thickness(0, 0, 1, 0), Tag = i };
                slot.MouseLeftButtonDown += OnSlotClick;
                _slots[i] = slot;
                slotsGrid.Children.Add(slot);
            }

            var row = new DockPanel();
            DockPanel.SetDock(_caption, Dock.Left);
            row.Children.Add(_caption);
            row.Children.Add(slotsGrid);
            Content = row;
            Redraw();
        }

        /// <summary>Raised after a click changed the day, and after <see cref="SelectedInterval"/> was set.</summary>
        public event EventHandler OnChanged;

        /// <summary>How many slots the day is cut into (each 1440 / Cnt minutes).</summary>
        public int Cnt
        {
            get { return SlotsCount; }
        }

        /// <summary>The day's name, shown before its slots.</summary>
        public string DayTranscription
        {
            get { return _caption.Text; }
            set { _caption.Text = value; }
        }

        /// <summary>The status that a click gives a slot.</summary>
        public SelectedStatus ActiveStatus { get; set; }

        /// <summary>The status that a click on a slot of <see cref="ActiveStatus"/> gives it back.</summary>
        public SelectedStatus DefaultStatus { get; set; }

        /// <summary>The day as its slots show it.</summary>
        public DayIntervals SelectedInterval
        {
            get { return _selectedInterval; }
            set
            {
                _selectedInterval = value ?? new DayIntervals();
                for (var i = 0; i < SlotsCount; i++)
                    _statuses[i] = _selectedInterval.GetStatus(TimeSpan.FromMinutes(1440.0 * i / SlotsCount));
                Redraw();
                OnChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The colour of a status (lighter where highlighted).</summary>
        public static Brush GetColor(SelectedStatus status, bool highlighted)
        {
            Color color;
            switch (status)
            {
                case SelectedStatus.Selected:
                case SelectedStatus.Active:
                    color = Color.FromRgb(0x3C, 0xA0, 0x3C);
                    break;
                case SelectedStatus.ActiveOnlyMaxResolution:
                    color = Color.FromRgb(0x2E, 0x7D, 0xC8);
                    break;
                case SelectedStatus.Event:
                    color = Color.FromRgb(0xE8, 0xA0, 0x20);
                    break;
                default:
                    color = Color.FromRgb(0xC8, 0xC8, 0xC8);
                    break;
            }

            if (highlighted)
                color = Color.FromArgb(0xA0, color.R, color.G, color.B);
            return new SolidColorBrush(color);
        }

        /// <summary>The context menu of the slots.</summary>
        public void SetMenuItems(IEnumerable<Control> items)
        {
            var menu = new ContextMenu();
            foreach (var item in items)
                menu.Items.Add(item);
            ContextMenu = menu;
        }

        public void Dispose()
        {
            foreach (var slot in _slots)
                slot.MouseLeftButtonDown -= OnSlotClick;
            OnChanged = null;
        }

        private void OnSlotClick(object sender, MouseButtonEventArgs e)
        {
            var index = (int)((FrameworkElement)sender).Tag;
            _statuses[index] = _statuses[index] == ActiveStatus ? DefaultStatus : ActiveStatus;
            var from = new List<DateTime>();
            var to = new List<DateTime>();
            var statuses = new List<SelectedStatus>();
            for (var i = 0; i < SlotsCount; i++)
            {
                from.Add(DayIntervals.StandartDay.AddMinutes(1440.0 * i / SlotsCount));
                to.Add(DayIntervals.StandartDay.AddMinutes(1440.0 * (i + 1) / SlotsCount));
                statuses.Add(_statuses[i]);
            }

            var day = new DayIntervals();
            day.SetAllIntervals(from, to, statuses);
            _selectedInterval = day;
            Redraw();
            OnChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Redraw()
        {
            for (var i = 0; i < SlotsCount; i++)
                _slots[i].Fill = GetColor(_statuses[i], false);
        }
    }
}
