/*
 * Code-behind for a WPF step control that remembers its view model: whenever the DataContext
 * changes to a SoftKeyOfflineChoiceStepVm, that instance is kept in a private field.
 */
using System.Windows;
using System.Windows.Controls;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Interaction logic for SoftKeyOfflineChoiceStep.xaml
    /// </summary>
    public partial class SoftKeyOfflineChoiceStep : UserControl
    {
        #region Fields

        private SoftKeyOfflineChoiceStepVm _softKeyOfflineChoiceStepVm;

        #endregion

        #region Constructors

        public SoftKeyOfflineChoiceStep()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        #endregion

        #region Private methods

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // A null or differently typed DataContext returns early, so the field keeps the last
            // matching view model rather than being cleared.
            var viewModel = dependencyPropertyChangedEventArgs.NewValue as SoftKeyOfflineChoiceStepVm;
            if (viewModel == null)
            {
                return;
            }

            _softKeyOfflineChoiceStepVm = viewModel;
        }

        #endregion
    }
}
