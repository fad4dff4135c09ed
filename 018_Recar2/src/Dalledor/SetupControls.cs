using System.Windows.Forms;

// Setup controls of the Dalledor base library (missing from the repository), written from their callers in the
// Recar2 engine: the WinForms control that shows one setting in a setup form.
namespace Dalledor.Setup.Controls
{
    public class BaseSettingControl : UserControl
    {
    }

    /// <summary>A setting shown as a label with its value.</summary>
    public class LabelSettingControl<T> : BaseSettingControl
    {
        public static Settings.SettingControlOptions CreateSettingControlOptions() => new Settings.SettingControlOptions(new Provider());

        private sealed class Provider : Settings.ISettingControlProvider
        {
            public BaseSettingControl CreateSettingControl(Settings.INamedParameter parameter, Settings.SettingControlOptions options)
            {
                var control = new LabelSettingControl<T>();
                control.Controls.Add(new Label { Dock = DockStyle.Fill, Text = parameter?.ToString() });
                return control;
            }
        }
    }
}
