/*
 * Hosts one licence install step. When its DataContext becomes a LicenseInstallStepVm, it disposes
 * the previous step, builds the new step's view into InstallStep and runs the step. The Next and
 * Back buttons forward to the current step, and unloading disposes that step and forgets it.
 */
namespace Configurator.LicenseInstall
{
    using System.Windows;
    using System.Windows.Controls;
    using Localization;
    using Strings = Localization.Strings;

    public partial class LicenseInstallerTemplateView : UserControl
    {
        /// <summary>
        /// Both are dependency properties, so the markup can bind to them. NextButtonCaption is set
        /// to the localized Next text in the constructor.
        /// </summary>
        public static readonly DependencyProperty InstallStepProperty = DependencyProperty.Register("InstallStep", typeof(IFrameworkInputElement), typeof(LicenseInstallerTemplateView), new PropertyMetadata(null));
        public static readonly DependencyProperty NextButtonCaptionProperty = DependencyProperty.Register("NextButtonCaption", typeof(string), typeof(LicenseInstallerTemplateView), new PropertyMetadata(null));
        private LicenseInstallStepVm _licenseInstallStepVm;

        public IFrameworkInputElement InstallStep
        {
            get { return (IFrameworkInputElement)GetValue(InstallStepProperty); } 
            set { SetValue(InstallStepProperty, value); }    
        }

        public string NextButtonCaption
        {
            get { return (string)GetValue(NextButtonCaptionProperty); }
            set { SetValue(NextButtonCaptionProperty, value); }
        }

        public LicenseInstallerTemplateView()
        {
            InitializeComponent();
            NextButtonCaption = Strings.Configurator.LicenseInstallWindow.NextButton;
            DataContextChanged += OnDataContextChanged;
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // A using block with an empty body disposes the step if it is not null and does
            // nothing for null, so unloading without a step does not throw.
            using (_licenseInstallStepVm)
            { }
            _licenseInstallStepVm = null;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var licenseInstallStepVm = dependencyPropertyChangedEventArgs.NewValue as LicenseInstallStepVm;
            // object.Equals handles null on both sides. The old step is disposed only when a
            // different object or null replaces it, so setting the same step again keeps it.
            if (!Equals(licenseInstallStepVm, _licenseInstallStepVm))
            {
                using (_licenseInstallStepVm)
                { }
            }

            _licenseInstallStepVm = licenseInstallStepVm;

            // A DataContext that is not a LicenseInstallStepVm leaves the field null. The buttons
            // then do nothing, and InstallStep keeps its last view.
            if (_licenseInstallStepVm == null)
            {
                return;
            }

            // The view is built before Run, so the step's UI exists before its work starts.
            InstallStep = LicenseInstallStepConstructor.ConstructView(_licenseInstallStepVm);
            _licenseInstallStepVm.Run();
        }

        private void Next_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicks with no current step, for example after unload, are ignored.
            if (_licenseInstallStepVm == null)
            {
                return;
            }
            _licenseInstallStepVm.GoNext();
        }

        private void Back_OnClick(object sender, RoutedEventArgs e)
        {
            if (_licenseInstallStepVm == null)
            {
                return;
            }
            _licenseInstallStepVm.GoBack();
        }
    }
}
