using System.Windows.Controls;

namespace Configurator.TabProfiles.GridsAutoSwitching
{
  /// <summary>
  /// Interaction logic for ProfileSequenceEditor.xaml
  /// </summary>
  internal partial class ProfileSequenceEditor
  {
    public ProfileSequenceEditor()
    {
      // Builds the visual tree from ProfileSequenceEditor.xaml.
      InitializeComponent();
    }
  }
}
