/*
 * Root control around the navigation frame. A failed navigation is marked handled and reported in
 * an ErrorWindow that gets the failing Uri.
 */
using CameraViewTest1;
using SolveTro;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace CameraView
{
    public partial class MainPage : UserControl
    {
        public MainPage()
        {
            InitializeComponent();

        }

        private void ContentFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Marking it handled stops the navigation exception from propagating further.
            e.Handled = true;
            ChildWindow errorWin = new ErrorWindow(e.Uri);
            errorWin.Show();
        }
    }

}
