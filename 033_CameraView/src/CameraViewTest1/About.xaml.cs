/*
 * Page that only loads its XAML layout, and navigating to it runs no extra logic of its own.
 */
using SolveTro;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace CameraViewTest1
{
    public partial class About : Page
    {
        public About()
        {
            InitializeComponent();
        }

        // Выполняется при переходе на эту страницу
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
        }
    }
}
