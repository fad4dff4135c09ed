/*
 * WPF application class; its constructor loads the resources and settings declared in the matching
 * XAML.
 */
using System.Windows;

namespace FaceRecognition.Client
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
