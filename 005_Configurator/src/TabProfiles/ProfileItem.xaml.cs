using System.Windows.Controls;

namespace Configurator.TabProfiles
{
  /// <summary>
  /// Interaction logic for ProfileItem.xaml
  /// </summary>
  internal partial class ProfileItem
  {
    public ProfileItem()
    {
      // Builds the visual tree from ProfileItem.xaml.
      InitializeComponent();
    }
  }
}
