/*
 * WPF application class whose constructor loads its XAML-defined resources.
 */
using System.Windows;

/// <summary>
/// App
/// </summary>
public partial class TamperingClientApp : Application
{
    public TamperingClientApp()
    {
        this.InitializeComponent();
    }
}
