using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Gardalor.Config;
using DayNames = Localization.Strings.GUI.DayActiveIntervalSelector;

namespace Gardalor.GUI
{
    /// <summary>
    /// One day of a week's schedule as a row of equal slots (Cnt of them, from 00:00 to 24:00) after the day's name.
    /// Pressing a slot (and dragging over others) sets them to ActiveStatus; a slot that the day's intervals do not
    /// cover shows DefaultStatus. Every change is written into SelectedInterval and raises OnChanged.
    /// </summary>
    public class DayActiveIntervalSelector : UserControl, IDisposable
    {
        /// <summary>The names of the days, Monday first.</summary>
        public static class DaysTranscription
        {
            public static string GetTranscriptionByIndex(int index)
            {
                switch (index)
                {
                    case 0: return DayNames.Monday;
                    case 1: return DayNames.Tuesday;
                    case 2: return DayNames.Wednesday;
                    case 3: return DayNames.Thursday;
                    case 4: return DayNames.Friday;
                    case 5: return DayNames.Saturday;
                    default: return DayNames.Sunday;
                }
            }
        }

        private readonly TextBlock _dayName = new TextBlock { Width = 100, VerticalAlignment = VerticalAlignment.Center };
        private readonly Rectangle[] _slots;
        private readonly SelectedStatus[] _statuses;
        private DayIntervals _selectedInterval = new DayIntervals();
        private bool _painting;

        public event EventHandler OnChanged;

        public DayActiveIntervalSelector()
        {
            _slots = new Rectangle[Cnt];
            _statuses = new SelectedStatus[Cnt];
            var row = new DockPanel();
            DockPanel.SetDock(_dayName, Dock.Left);
            row.Children.Add(_dayName);
            var grid = new UniformGrid { Rows = 1, Columns = Cnt, Height = 20 };
            for (int i = 0; i < Cnt; i++)
            {
                var slot = new Rectangle { Stroke = Brushes.LightGray, StrokeThickness = 0.5, Tag = i };
                slot.MouseLeftButtonDown += (s, e) => { _painting = true; Paint((int)((Rectangle)s).Tag); };
                slot.MouseEnter += (s, e) => { if (_painting && e.LeftButton == MouseButtonState.Pressed) Paint((int)((Rectangle)s).Tag); };
                _slots[i] = slot;
                grid.Children.Add(slot);
            }
            grid.MouseLeftButtonUp += (s, e) => _painting = false;
            grid.MouseLeave += (s, e) => _painting = false;
            row.Children.Add(grid);
            Content = row;
            ActiveStatus = SelectedStatus.Active;
            DefaultStatus = SelectedStatus.NotSelected;
        }

        /// <summary>The slots of a day (48: half an hour each).</summary>
        public int Cnt
        {
            get { return 48; }
        }

        public string DayTranscription
        {
            get { return _dayName.Text; }
            set { _dayName.Text = value; }
        }

        /// <summary>The status that a pressed slot takes.</summary>
        public SelectedStatus ActiveStatus { get; set; }

        /// <summary>The status of a slot that the day's intervals do not cover.</summary>
        public SelectedStatus DefaultStatus { get; set; }

        /// <summary>The day shown and edited; setting it redraws the row and raises OnChanged.</summary>
        public DayIntervals SelectedInterval
        {
            get { return _selectedInterval; }
            set
            {
                _selectedInterval = value ?? new DayIntervals();
                for (int i = 0; i < Cnt; i++)
                {
                    var status = _selectedInterval.GetStatus(TimeSpan.FromMinutes(1440.0 * (i + 0.5) / Cnt));
                    _statuses[i] = status == SelectedStatus.NotSelected ? DefaultStatus : status;
                    _slots[i].Fill = GetColor(_statuses[i], false);
                }
                OnChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The row's context menu (the caller's entries).</summary>
        public void SetMenuItems(List<Control> items)
        {
            var menu = new ContextMenu();
            foreach (var item in items)
                menu.Items.Add(item);
            ContextMenu = menu;
        }

        /// <summary>The colour of a status (darker when highlighted).</summary>
        public static Brush GetColor(SelectedStatus status, bool highlighted)
        {
            Color color;
            switch (status)
            {
                case SelectedStatus.Active: color = Color.FromRgb(0x5C, 0xB8, 0x5C); break;
                case SelectedStatus.ActiveOnlyMaxResolution: color = Color.FromRgb(0x5B, 0xC0, 0xDE); break;
                case SelectedStatus.Event: color = Color.FromRgb(0xF0, 0xAD, 0x4E); break;
                case SelectedStatus.Selected: color = Color.FromRgb(0x33, 0x7A, 0xB7); break;
                default: color = Colors.White; break;
            }
            if (highlighted)
                color = Color.FromRgb((byte)(color.R * 3 / 4), (byte)(color.G * 3 / 4), (byte)(color.B * 3 / 4));
            return new SolidColorBrush(color);
        }

        private void Paint(int index)
        {
            _statuses[index] = ActiveStatus;
            var day = DayIntervals.StandartDay;
            var from = Enumerable.Range(0, Cnt).Select(i => day.AddMinutes(1440.0 * i / Cnt)).ToList();
            var to = Enumerable.Range(0, Cnt).Select(i => day.AddMinutes(1440.0 * (i + 1) / Cnt)).ToList();
            _selectedInterval.SetAllIntervals(from, to, _statuses.ToList());
            SelectedInterval = _selectedInterval;
        }

        public void Dispose()
        {
            OnChanged = null;
            ContextMenu = null;
        }
    }
}
