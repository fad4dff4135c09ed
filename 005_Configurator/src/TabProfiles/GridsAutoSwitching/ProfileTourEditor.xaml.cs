using System.Windows.Controls;

namespace Configurator.TabProfiles.GridsAutoSwitching
{
  /// <summary>
  /// Interaction logic for ProfileTourEditor.xaml
  /// </summary>
  internal partial class ProfileTourEditor
  {
    public ProfileTourEditor()
    {
      // Builds the visual tree from ProfileTourEditor.xaml.
      InitializeComponent();
    }
  }
}
