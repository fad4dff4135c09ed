/*
 * Code-behind for the washer parameters editor. On Loaded it replaces a WasherParamsVm DataContext
 * with that view model's parameters and checks the after-wash preset box when a preset number is
 * set. Unchecking the box clears the number.
 */
using System.Windows;
using System.Windows.Controls;
using Gardalor.RealTimeFrameProviding;


namespace Configurator.TabCameras.TabConnection
{
  public partial class WasherParams : UserControl
  {
    public WasherParams()
    {
      InitializeComponent();
      Loaded += OnLoaded;
    }


    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
      var washerParamsVm = DataContext as WasherParamsVm;
      if (washerParamsVm != null)
      {
        // After this swap, DataContext is no longer a WasherParamsVm, so a repeated Loaded event
        // skips this block. The uncheck handler casts the new DataContext to
        // BewardWasherParameters.
        DataContext = washerParamsVm.WasherParameters;
        var washerParams = (BewardWasherParameters)washerParamsVm.WasherParameters;
        ChbAfterWashPreset.IsChecked = washerParams.AfterWashPresetNumber != null;
      }
    }


    /// <summary>
    /// Setting the number to null makes an unchecked box mean that no after-wash preset is stored.
    /// </summary>
    private void chbAfterWashPreset_Unchecked(object sender, RoutedEventArgs e)
    {
      ((BewardWasherParameters)DataContext).AfterWashPresetNumber = null;
    }
  }
}
