using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Gardalor.Config;

namespace Gardalor.GUI
{
    /// <summary>
    /// A row of buttons, one for each layout that its <see cref="GridTypesController"/> offers; the current one is
    /// pressed, a click sets the controller's layout, disabled layouts are greyed out and collapsed ones hidden.
    /// </summary>
    public class GridTypeSelector : UserControl
    {
        private readonly WrapPanel _panel = new WrapPanel();
        private readonly HashSet<GridTypes> _disabled = new HashSet<GridTypes>();
        private IGridTypesController _controller;
        private int _minCapacity;

        public GridTypeSelector()
        {
            Content = _panel;
        }

        public IGridTypesController GridTypesController
        {
            get { return _controller; }
            set
            {
                if (_controller != null)
                {
                    _controller.GridTypeChanged -= Refresh;
                    _controller.AvaliableGridTypesChanged -= Refresh;
                    _controller.GridTypesDisabledChanged -= OnGridTypesDisabledChanged;
                }

                _controller = value;
                if (_controller != null)
                {
                    _controller.GridTypeChanged += Refresh;
                    _controller.AvaliableGridTypesChanged += Refresh;
                    _controller.GridTypesDisabledChanged += OnGridTypesDisabledChanged;
                }

                Refresh();
            }
        }

        /// <summary>Shows these layouts, with this one pressed.</summary>
        public void Reinitialize(List<GridTypes> avaliableGridTypes, GridTypes currentGridType)
        {
            Fill(avaliableGridTypes, currentGridType);
        }

        /// <summary>Hides the layouts that hold fewer cells than this one.</summary>
        public void CollapseGridTypesLessThenCurrent(GridTypes gridType)
        {
            _minCapacity = GridTypesHelper.TypeCapacity(gridType);
            Refresh();
        }

        private void OnGridTypesDisabledChanged(IEnumerable<GridTypes> disabled)
        {
            _disabled.Clear();
            foreach (var gridType in disabled ?? Enumerable.Empty<GridTypes>())
                _disabled.Add(gridType);
            Refresh();
        }

        private void Refresh()
        {
            if (_controller != null)
                Fill(_controller.AvaliableGridTypes, _controller.CurrentGridType);
        }

        private void Fill(IEnumerable<GridTypes> gridTypes, GridTypes currentGridType)
        {
            _panel.Children.Clear();
            foreach (var gridType in gridTypes ?? Enumerable.Empty<GridTypes>())
            {
                var button = new ToggleButton
                {
                    Content = GridTypesHelper.TypeCapacity(gridType).ToString(),
                    ToolTip = gridType.ToString(),
                    IsChecked = gridType == currentGridType,
                    IsEnabled = !_disabled.Contains(gridType),
                    Visibility = GridTypesHelper.TypeCapacity(gridType) < _minCapacity ? Visibility.Collapsed : Visibility.Visible,
                    MinWidth = 28,
                    Margin = new Thickness(0, 0, 4, 4),
                    Tag = gridType
                };
                button.Click += OnClick;
                _panel.Children.Add(button);
            }
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            var gridType = (GridTypes)((FrameworkElement)sender).Tag;
            if (_controller == null)
                return;
            if (_controller.CurrentGridType != gridType)
                _controller.SetGridType(gridType);
            else
                Refresh();
        }
    }
}
