using System.Windows;

namespace AutoVPRSPlugin
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    public App()
    {
      // Loads what App.xaml declares; its resource dictionary is empty.
      InitializeComponent();
    }
  }
}
