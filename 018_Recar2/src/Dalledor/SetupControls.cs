using System.Windows.Forms;

// Setup controls of the Dalledor base library (missing from the repository), written from their callers in the
// Recar2 engine: the WinForms control that shows one setting in a setup form.
namespace Dalledor.Setup.Controls
{
    public class BaseSettingControl : UserControl
    {
    }
}
