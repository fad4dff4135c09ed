/// <summary>The activity report's settings (in their plainest form): its days and the zones it shows.</summary>
public partial class ActivityReportSettingsView
{
    public ActivityReportSettingsView()
    {
        InitializeComponent();
    }
}
