using System.Windows.Controls;

namespace Configurator.TabAutomation.TabSchedule.Schedule
{
    /// <summary>
    /// Interaction logic for BaseScheduleView.xaml
    /// </summary>
    public partial class BaseScheduleView
    {
        /// <summary>
        /// Builds the view from its XAML.
        /// </summary>
        public BaseScheduleView()
        {
            InitializeComponent();
        }
    }
}
