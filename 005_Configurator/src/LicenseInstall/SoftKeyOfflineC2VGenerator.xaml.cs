/*
 * Code-behind for the offline C2V generation view; whenever the DataContext changes, it keeps a
 * typed reference to the new SoftKeyOfflineC2VGeneratorVm.
 */
using System.Windows;
using System.Windows.Controls;

namespace Configurator.LicenseInstall
{
    public partial class SoftKeyOfflineC2VGenerator : UserControl
    {
        private SoftKeyOfflineC2VGeneratorVm _softKeyOfflineC2VGeneratorVm;

        public SoftKeyOfflineC2VGenerator()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The as cast leaves the field null when the new DataContext is not that view model.
            _softKeyOfflineC2VGeneratorVm = dependencyPropertyChangedEventArgs.NewValue as SoftKeyOfflineC2VGeneratorVm;
        }
    }
}
