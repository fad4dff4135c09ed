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
  }
}
