using System.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace Configurator.TabProfiles.GridsAutoSwitching
{
  /// <summary>
  /// Interaction logic for ProfileTourItem.xaml
  /// </summary>
  internal partial class ProfileTourItem
  {
    public ProfileTourItem()
    {
      // Builds the visual tree from ProfileTourItem.xaml for one tour row.
      InitializeComponent();
    }

    /// <summary>The chosen profile goes to the tour through the step's SelectedItemChangedCommand.</summary>
    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var command = (DataContext as OneGridInSequenceVm)?.SelectedItemChangedCommand;
      if (command != null && command.CanExecute(null))
        command.Execute(null);
    }
  }
}
