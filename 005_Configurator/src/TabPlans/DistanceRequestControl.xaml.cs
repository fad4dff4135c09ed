using System.Windows;
using System.Windows.Input;

namespace Configurator.TabPlans
{
    /// <summary>Asks for the distance between two linked plans: the text as typed, and the button's command.</summary>
    public partial class DistanceRequestControl
    {
        public static readonly DependencyProperty DistanceStringProperty = DependencyProperty.Register(
            "DistanceString", typeof(string), typeof(DistanceRequestControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ButtonCommandProperty = DependencyProperty.Register(
            "ButtonCommand", typeof(ICommand), typeof(DistanceRequestControl));

        public DistanceRequestControl()
        {
            InitializeComponent();
        }

        public string DistanceString
        {
            get { return (string)GetValue(DistanceStringProperty); }
            set { SetValue(DistanceStringProperty, value); }
        }

        public ICommand ButtonCommand
        {
            get { return (ICommand)GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }
    }
}
