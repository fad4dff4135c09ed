/*
 * Code-behind for the face detector settings editor view; it only loads the view's XAML markup.
 */
using System.Windows.Controls;

namespace Configurator.TabCameras.TabAnalyze
{
    /// <summary>
    /// Логика взаимодействия для FaceDetectorSettingsEditor.xaml
    /// </summary>
    public partial class FaceDetectorSettingsEditor : UserControl
    {
        public FaceDetectorSettingsEditor()
        {
            InitializeComponent();
        }
    }
}
