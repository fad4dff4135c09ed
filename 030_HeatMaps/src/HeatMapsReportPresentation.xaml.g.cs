 #pragma warning disable 1591

using HeatMaps.GUI.Report;
using HeatMaps.Logic;
using GUISDK.Controls;

/// <summary>
/// HeatMapsReportView
/// </summary>
internal class HeatMapsReportView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
    
    private bool _isSelecting;
    
    private System.Windows.Point _selectionStart;
    
    
    #line 115 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.ComboBox ReportComboBox;
    
    #line default
    #line hidden
    
    
    #line 120 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.Border ImageBorder;
    
    #line default
    #line hidden
    
    
    #line 127 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.Image HeatMapImage;
    
    #line default
    #line hidden
    
    
    #line 132 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.Canvas OverlayCanvas;
    
    #line default
    #line hidden
    
    
    #line 169 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.Grid ValueTipGrid;
    
    #line default
    #line hidden
    
    
    #line 172 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.TextBlock ValueText;
    
    #line default
    #line hidden
    
    
    #line 178 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Shapes.Rectangle SelectionRectangle;
    
    #line default
    #line hidden
    
    
    #line 182 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.CheckBox PreviewCheckBox;
    
    #line default
    #line hidden
    
    
    #line 188 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal PreviewPanel Preview;
    
    #line default
    #line hidden
    
    
    #line 195 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.Button CancelButton;
    
    #line default
    #line hidden
    
    
    #line 199 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.Button ApplyButton;
    
    #line default
    #line hidden
    
    
    #line 205 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.MenuItem BlueGreenYellowRedMenuItem;
    
    #line default
    #line hidden
    
    
    #line 208 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.MenuItem BlueRedMenuItem;
    
    #line default
    #line hidden
    
    
    #line 211 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.MenuItem VioletYellowMenuItem;
    
    #line default
    #line hidden
    
    
    #line 218 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.MenuItem LowOpacityMenuItem;
    
    #line default
    #line hidden
    
    
    #line 221 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.MenuItem MediumOpacityMenuItem;
    
    #line default
    #line hidden
    
    
    #line 224 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.MenuItem HighOpacityMenuItem;
    
    #line default
    #line hidden
    
    
    #line 236 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.MenuItem LinearScaleMenuItem;
    
    #line default
    #line hidden
    
    
    #line 239 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.MenuItem LogarithmicScaleMenuItem;
    
    #line default
    #line hidden
    
    
    #line 242 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
    internal System.Windows.Controls.MenuItem ExponentialScaleMenuItem;
    
    #line default
    #line hidden
    
    private bool _contentLoaded;

    public HeatMapsReportView(HeatMapsReportPresentationViewModel viewModel) {
        PluginConfigStore.ConfigReader = viewModel.PluginsConfigReader;
        InitializeComponent();
        this.DataContext = viewModel;
        viewModel.SelectionReset += HideSelection;
    }

    public void OnSettingsChanged(HeatMapsReportSettingsViewModel settings) {
        BlueGreenYellowRedMenuItem.IsChecked = settings.ColorLegendType == ImageColorScheme.BlueGreenYellowRed;
        BlueRedMenuItem.IsChecked = settings.ColorLegendType == ImageColorScheme.BlueRed;
        VioletYellowMenuItem.IsChecked = settings.ColorLegendType == ImageColorScheme.VioletYellow;
        LowOpacityMenuItem.IsChecked = settings.Opacity == OpacityTypes.Low;
        MediumOpacityMenuItem.IsChecked = settings.Opacity == OpacityTypes.Medium;
        HighOpacityMenuItem.IsChecked = settings.Opacity == OpacityTypes.High;
        LinearScaleMenuItem.IsChecked = settings.ScaleType == Scale.Linear;
        LogarithmicScaleMenuItem.IsChecked = settings.ScaleType == Scale.Logarithmic;
        ExponentialScaleMenuItem.IsChecked = settings.ScaleType == Scale.Exponential;
    }

    /// <summary>Shows the built map, with no selection left from the previous one.</summary>
    public void ShowHeatMap() {
        HideSelection();
        ImageBorder.Visibility = System.Windows.Visibility.Visible;
    }

    public System.Windows.Controls.UserControl View {
        get {
            return this;
        }
    }

    private void HeatMapImage_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        _isSelecting = false;
        System.Windows.Point position = e.GetPosition(HeatMapImage);
        HeatMapsReportPresentationViewModel viewModel = (HeatMapsReportPresentationViewModel)this.DataContext;
        if (position.X == _selectionStart.X && position.Y == _selectionStart.Y) {
            ValueText.Text = (viewModel.GetPointValue(position.X / HeatMapImage.ActualWidth, position.Y / HeatMapImage.ActualHeight) * 100d).ToString("0") + "%";
        } else {
            ValueText.Text = (viewModel.GetAreaValue(_selectionStart.X / HeatMapImage.ActualWidth, _selectionStart.Y / HeatMapImage.ActualHeight, position.X / HeatMapImage.ActualWidth, position.Y / HeatMapImage.ActualHeight) * 100d).ToString("0") + "%";
        }
        PositionHelper.PlaceElementAtPoint(ValueTipGrid, OverlayCanvas, HeatMapImage, position);
        ValueTipGrid.Visibility = System.Windows.Visibility.Visible;
    }

    private void HeatMapImage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        System.Windows.Point position = e.GetPosition(HeatMapImage);
        ValueTipGrid.Visibility = System.Windows.Visibility.Collapsed;
        _isSelecting = true;
        SelectionRectangle.Visibility = System.Windows.Visibility.Visible;
        _selectionStart = new System.Windows.Point(position.X, position.Y);
        PositionHelper.PlaceRectangleBetweenPoints(SelectionRectangle, OverlayCanvas, HeatMapImage, _selectionStart, position);
    }

    private void HeatMapImage_MouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
        System.Windows.Point position = e.GetPosition(HeatMapImage);
        if (_isSelecting) {
            PositionHelper.PlaceRectangleBetweenPoints(SelectionRectangle, OverlayCanvas, HeatMapImage, _selectionStart, position);
        }
    }

    private void ReportComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
        HideSelection();
    }

    public void HideSelection() {
        SelectionRectangle.Visibility = System.Windows.Visibility.Hidden;
        ValueTipGrid.Visibility = System.Windows.Visibility.Hidden;
    }

    private void ColorSchemeMenuItem_Checked(object sender, System.Windows.RoutedEventArgs e) {
        HeatMapsReportPresentationViewModel viewModel = this.DataContext as HeatMapsReportPresentationViewModel;
        if (viewModel == null) {
            return;
        }
        if (BlueGreenYellowRedMenuItem.IsChecked) {
            viewModel.ColorScheme = ImageColorScheme.BlueGreenYellowRed;
            return;
        }
        if (BlueRedMenuItem.IsChecked) {
            viewModel.ColorScheme = ImageColorScheme.BlueRed;
            return;
        }
        if (VioletYellowMenuItem.IsChecked) {
            viewModel.ColorScheme = ImageColorScheme.VioletYellow;
        }
    }

    private void OpacityMenuItem_Checked(object sender, System.Windows.RoutedEventArgs e) {
        HeatMapsReportPresentationViewModel viewModel = this.DataContext as HeatMapsReportPresentationViewModel;
        if (viewModel == null) {
            return;
        }
        if (LowOpacityMenuItem.IsChecked) {
            viewModel.Opacity = OpacityTypes.Low;
            return;
        }
        if (MediumOpacityMenuItem.IsChecked) {
            viewModel.Opacity = OpacityTypes.Medium;
            return;
        }
        if (HighOpacityMenuItem.IsChecked) {
            viewModel.Opacity = OpacityTypes.High;
        }
    }

    private void ScaleMenuItem_Checked(object sender, System.Windows.RoutedEventArgs e) {
        HeatMapsReportPresentationViewModel viewModel = this.DataContext as HeatMapsReportPresentationViewModel;
        if (viewModel == null) {
            return;
        }
        if (LinearScaleMenuItem.IsChecked) {
            viewModel.ScaleType = Scale.Linear;
            return;
        }
        if (LogarithmicScaleMenuItem.IsChecked) {
            viewModel.ScaleType = Scale.Logarithmic;
            return;
        }
        if (ExponentialScaleMenuItem.IsChecked) {
            viewModel.ScaleType = Scale.Exponential;
        }
    }

    /// <summary>
    /// InitializeComponent
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent() {
        if (_contentLoaded) {
            return;
        }
        _contentLoaded = true;
        System.Uri resourceLocater = new System.Uri("/HeatMaps;component/gui/report/heatmapsreportpresentation.xaml", System.UriKind.Relative);
        
        #line 1 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        System.Windows.Application.LoadComponent(this, resourceLocater);
        
        #line default
        #line hidden
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
        return System.Delegate.CreateDelegate(delegateType, this, handler);
    }
    
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
        switch (connectionId)
        {
        case 1:
        this.ReportComboBox = ((System.Windows.Controls.ComboBox)(target));
        
        #line 115 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.ReportComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ReportComboBox_SelectionChanged);
        
        #line default
        #line hidden
        return;
        case 2:
        this.ImageBorder = ((System.Windows.Controls.Border)(target));
        return;
        case 3:
        this.HeatMapImage = ((System.Windows.Controls.Image)(target));
        
        #line 127 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.HeatMapImage.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.HeatMapImage_MouseUp);
        
        #line default
        #line hidden
        
        #line 128 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.HeatMapImage.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.HeatMapImage_MouseLeftButtonDown);
        
        #line default
        #line hidden
        
        #line 129 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.HeatMapImage.MouseMove += new System.Windows.Input.MouseEventHandler(this.HeatMapImage_MouseMove);
        
        #line default
        #line hidden
        return;
        case 4:
        this.OverlayCanvas = ((System.Windows.Controls.Canvas)(target));
        return;
        case 5:
        this.ValueTipGrid = ((System.Windows.Controls.Grid)(target));
        return;
        case 6:
        this.ValueText = ((System.Windows.Controls.TextBlock)(target));
        return;
        case 7:
        this.SelectionRectangle = ((System.Windows.Shapes.Rectangle)(target));
        
        #line 178 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.SelectionRectangle.MouseUp += new System.Windows.Input.MouseButtonEventHandler(this.HeatMapImage_MouseUp);
        
        #line default
        #line hidden
        return;
        case 8:
        this.PreviewCheckBox = ((System.Windows.Controls.CheckBox)(target));
        return;
        case 9:
        this.Preview = ((PreviewPanel)(target));
        return;
        case 10:
        this.CancelButton = ((System.Windows.Controls.Button)(target));
        return;
        case 11:
        this.ApplyButton = ((System.Windows.Controls.Button)(target));
        return;
        case 12:
        this.BlueGreenYellowRedMenuItem = ((System.Windows.Controls.MenuItem)(target));
        
        #line 206 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.BlueGreenYellowRedMenuItem.Checked += new System.Windows.RoutedEventHandler(this.ColorSchemeMenuItem_Checked);
        
        #line default
        #line hidden
        return;
        case 13:
        this.BlueRedMenuItem = ((System.Windows.Controls.MenuItem)(target));
        
        #line 209 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.BlueRedMenuItem.Checked += new System.Windows.RoutedEventHandler(this.ColorSchemeMenuItem_Checked);
        
        #line default
        #line hidden
        return;
        case 14:
        this.VioletYellowMenuItem = ((System.Windows.Controls.MenuItem)(target));
        
        #line 212 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.VioletYellowMenuItem.Checked += new System.Windows.RoutedEventHandler(this.ColorSchemeMenuItem_Checked);
        
        #line default
        #line hidden
        return;
        case 15:
        this.LowOpacityMenuItem = ((System.Windows.Controls.MenuItem)(target));
        
        #line 219 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.LowOpacityMenuItem.Checked += new System.Windows.RoutedEventHandler(this.OpacityMenuItem_Checked);
        
        #line default
        #line hidden
        return;
        case 16:
        this.MediumOpacityMenuItem = ((System.Windows.Controls.MenuItem)(target));
        
        #line 222 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.MediumOpacityMenuItem.Checked += new System.Windows.RoutedEventHandler(this.OpacityMenuItem_Checked);
        
        #line default
        #line hidden
        return;
        case 17:
        this.HighOpacityMenuItem = ((System.Windows.Controls.MenuItem)(target));
        
        #line 225 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.HighOpacityMenuItem.Checked += new System.Windows.RoutedEventHandler(this.OpacityMenuItem_Checked);
        
        #line default
        #line hidden
        return;
        case 18:
        this.LinearScaleMenuItem = ((System.Windows.Controls.MenuItem)(target));
        
        #line 237 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.LinearScaleMenuItem.Checked += new System.Windows.RoutedEventHandler(this.ScaleMenuItem_Checked);
        
        #line default
        #line hidden
        return;
        case 19:
        this.LogarithmicScaleMenuItem = ((System.Windows.Controls.MenuItem)(target));
        
        #line 240 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.LogarithmicScaleMenuItem.Checked += new System.Windows.RoutedEventHandler(this.ScaleMenuItem_Checked);
        
        #line default
        #line hidden
        return;
        case 20:
        this.ExponentialScaleMenuItem = ((System.Windows.Controls.MenuItem)(target));
        
        #line 243 "..\..\..\GUI\Report\HeatMapsReportPresentation.xaml"
        this.ExponentialScaleMenuItem.Checked += new System.Windows.RoutedEventHandler(this.ScaleMenuItem_Checked);
        
        #line default
        #line hidden
        return;
        }
        this._contentLoaded = true;
    }
}

#pragma warning restore 1591
