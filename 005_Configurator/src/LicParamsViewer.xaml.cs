/*
 * Fills the license labels whenever the data context changes. A LicParams context shows the system
 * and product edition, the x64 note and the videowall state; a null context clears them.
 */
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;
using Localization.Strings.GUI;
using Strings = Localization.Strings.Configurator.LicParamsViewer;

namespace Configurator
{
    public partial class LicParamsViewer
    {
        public LicParamsViewer()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null context empties every label and hides the videowall line.
            if (e.NewValue == null)
            {
                lEdition.Text = "";
                lCanRunX64.Text = "";
                VideowallEnabled.Visibility = Visibility.Collapsed;
                VideowallEnabled.Text = "";
            }
            else
            {
                var viewModel = e.NewValue as LicParams;
                string ssStr = LicenseCheckHelper.GetSystemEditionString(LicenseCheckHelper.DetermineSystemEdition(viewModel));
                string peStr = LicenseCheckHelper.GetProductEditionString(LicenseCheckHelper.DetermineProductEdition(viewModel));
                // The edition reads as the system edition text, then the product edition text,
                // separated by a space.
                lEdition.Text = string.Format("{0} {1}", ssStr, peStr);
                // The x64 line shows the same enabled text for every license.
                lCanRunX64.Text = Strings.X64SupportsEnabled;
                ProductEditions pe = LicenseCheckHelper.DetermineProductEdition(viewModel);
                // The videowall line is shown only for the Standard and Ultimate product editions.
                VideowallEnabled.Visibility = (pe == ProductEditions.Standard || pe == ProductEditions.Ultimate ? Visibility.Visible : Visibility.Collapsed);
                VideowallEnabled.Text = viewModel.VideowallEnabled ? Videowall.VideowallLicEnabled : Videowall.VideowallLicDisabled;
            }
        }
    }
}
