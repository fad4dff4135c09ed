/*
 * A user control that shows a header, help text and one button, all set through dependency
 * properties. The button's action is stored in ButtonAction and turned into a RelayCommand in
 * ButtonCommand whose CanExecute always returns true. Either the property changed callback or the
 * CLR setter builds that command. ShowHelp and HideHelp only switch Visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Gardalor.GUI;
using Localization;

namespace Configurator
{
    public partial class ConfiguratorHelpTool : UserControl
    {
        /// <summary>
        /// The string properties default to empty and the icon to null, so unset values read as
        /// empty strings and null.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(String), typeof(ConfiguratorHelpTool), new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty HelpTextProperty =
            DependencyProperty.Register("HelpText", typeof(String), typeof(ConfiguratorHelpTool), new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty ButtonIconProperty =
            DependencyProperty.Register("ButtonIcon", typeof(ImageSource), typeof(ConfiguratorHelpTool), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(String), typeof(ConfiguratorHelpTool), new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty ButtonActionProperty =
            DependencyProperty.Register("ButtonAction", typeof(Action<object>), typeof(ConfiguratorHelpTool), new PropertyMetadata(null, OnButtonActionChanged));

        /// <summary>
        /// Clearing the action sets ButtonCommand to null; any other value gets a fresh command
        /// each time it changes.
        /// </summary>
        private static void OnButtonActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ConfiguratorHelpTool)d).ButtonCommand = e.NewValue == null ? null : new RelayCommand((Action<object>)e.NewValue, delegate { return true; });
        }

        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register("ButtonCommand", typeof(RelayCommand), typeof(ConfiguratorHelpTool), new PropertyMetadata(null));

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        public string HelpText
        {
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }
        public ImageSource ButtonIcon
        {
            get { return (ImageSource)GetValue(ButtonIconProperty); }
            set { SetValue(ButtonIconProperty, value); }
        }
        public String ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }
        public Action<object> ButtonAction
        {
            get { return (Action<object>)GetValue(ButtonActionProperty); }
            // Through this setter the callback runs first inside SetValue when the value changes,
            // then the setter replaces that command with another one, so ButtonCommand is assigned
            // twice.
            set
            {
                SetValue(ButtonActionProperty, value);
                // Setting ButtonAction also replaces ButtonCommand with a command that can always
                // execute. XAML bindings that set the dependency property directly skip this
                // setter, so in that case the property changed callback builds the command.
                ButtonCommand = new RelayCommand(value, delegate { return true; });
            }
        }
        public RelayCommand ButtonCommand
        {
            get { return (RelayCommand)GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }

        public void ShowHelp()
        {
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the control's layout space, so surrounding elements
        /// do not shift when help is toggled.
        /// </summary>
        public void HideHelp()
        {
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// InitializeComponent loads the XAML part of the control, so its named elements exist only
        /// after it returns.
        /// </summary>
        public ConfiguratorHelpTool()
        {
            InitializeComponent();
        }
    }
}
