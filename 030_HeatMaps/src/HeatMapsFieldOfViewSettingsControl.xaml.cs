using System.Windows.Controls;
using HeatMaps.GUI;

/// <summary>
/// Контрол выбора интервала времени для сегмента карт тепла.
/// </summary>
public partial class FieldOfViewSettingsControl : UserControl
{
    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="viewModel">ViewModel сегмента карт тепла.</param>
    public FieldOfViewSettingsControl(HeatMapsFieldOfViewViewModel viewModel)
    {
        this.InitializeComponent();
        // Bindings for the two date pickers resolve against this view model.
        this.DataContext = viewModel;
    }
}
