using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;

namespace Gardalor.GUI
{
    /// <summary>
    /// The cells of a view profile's grid: the panel set at each index, laid out row by row in the grid type's
    /// columns and rows (GridType{columns}x{rows} of its description, else a square of its capacity).
    /// </summary>
    public class ChannelsGrid : UserControl
    {
        public static readonly DependencyProperty GridTypeProperty = DependencyProperty.Register("GridType", typeof(GridTypes),
            typeof(ChannelsGrid), new PropertyMetadata(GridTypes.GT_1x1, (d, e) => ((ChannelsGrid)d).LayOutPanels()));

        private readonly Dictionary<int, UIElement> _panels = new Dictionary<int, UIElement>();
        private readonly Grid _grid = new Grid();

        public ChannelsGrid()
        {
            Content = _grid;
            LayOutPanels();
        }

        public GridTypes GridType
        {
            get { return (GridTypes)GetValue(GridTypeProperty); }
            set { SetValue(GridTypeProperty, value); }
        }

        /// <summary>The panel of the cell at the index (shown while the grid type has that many cells).</summary>
        public void SetPanel(int index, UIElement panel)
        {
            UIElement old;
            if (_panels.TryGetValue(index, out old))
                _grid.Children.Remove(old);
            _panels[index] = panel;
            LayOutPanels();
        }

        /// <summary>The layout as columns x rows ("2x2"), the caption of the grid type.</summary>
        public string Description
        {
            get
            {
                int columns, rows;
                GetDimensions(GridType, out columns, out rows);
                return columns + "x" + rows;
            }
        }

        /// <summary>Takes every panel out of the cells.</summary>
        public void ClearGrid()
        {
            _panels.Clear();
            LayOutPanels();
        }

        private void LayOutPanels()
        {
            int columns, rows;
            GetDimensions(GridType, out columns, out rows);
            _grid.Children.Clear();
            _grid.ColumnDefinitions.Clear();
            _grid.RowDefinitions.Clear();
            for (int c = 0; c < columns; c++)
                _grid.ColumnDefinitions.Add(new ColumnDefinition());
            for (int r = 0; r < rows; r++)
                _grid.RowDefinitions.Add(new RowDefinition());
            int capacity = Math.Min(columns * rows, GridType.TypeCapacity());
            for (int i = 0; i < capacity; i++)
            {
                UIElement panel;
                if (!_panels.TryGetValue(i, out panel) || panel == null)
                    continue;
                Grid.SetColumn(panel, i % columns);
                Grid.SetRow(panel, i / columns);
                _grid.Children.Add(panel);
            }
        }

        private static void GetDimensions(GridTypes type, out int columns, out int rows)
        {
            foreach (var field in typeof(GridTypes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if ((GridTypes)field.GetValue(null) != type)
                    continue;
                var description = field.GetCustomAttribute<DescriptionAttribute>();
                var match = Regex.Match(description?.Description ?? string.Empty, @"(\d+)x(\d+)$");
                if (match.Success)
                {
                    columns = int.Parse(match.Groups[1].Value);
                    rows = int.Parse(match.Groups[2].Value);
                    return;
                }
            }
            columns = (int)Math.Ceiling(Math.Sqrt(type.TypeCapacity()));
            rows = columns == 0 ? 0 : (type.TypeCapacity() + columns - 1) / columns;
        }
    }
}
