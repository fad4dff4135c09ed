using System.Windows;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class PeopleCountingApp : Application
{
    public PeopleCountingApp()
    {
        // Loads the resources declared in App.xaml.
        this.InitializeComponent();
    }
}
