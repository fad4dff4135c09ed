/*
 * Code-behind for the monthly schedule view; its constructor only loads the component tree defined
 * in XAML.
 */
using System.Windows.Controls;

namespace Configurator.TabAutomation.TabSchedule.Schedule
{
    /// <summary>
    /// Interaction logic for EveryMonthScheduleView.xaml
    /// </summary>
    public partial class EveryMonthScheduleView : UserControl
    {
        public EveryMonthScheduleView()
        {
            InitializeComponent();
        }
    }
}
