/*
 * Code-behind for the record editor view; it only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PlateRecognition.Client.CarDatabase
{
    /// <summary>
    /// Логика взаимодействия для CarDatabaseRecordEditor.xaml
    /// </summary>
    internal partial class CarDatabaseRecordEditor
    {
        public CarDatabaseRecordEditor()
        {
            InitializeComponent();
        }
    }
}
