/*
 * Provides the configurator's row of stage toggle buttons, which behave like a radio group.
 * Checking a button locks it, unlocks and unchecks the others, records its stage and raises
 * StageChanged. Buttons and stages are paired by index between the button list and the static
 * ButtonStages array, in both directions. The constructor stores the newest instance in a static
 * field, disables the buttons of stages listed as disabled, and selects the servers stage when any
 * are listed. On load it may show a news message, and it shows the help control only when the Help
 * command can execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using Gardalor;
using Gardalor.GUI;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for StagesControl.xaml
    /// </summary>
    public partial class StagesControl
    {
        /// <summary>
        /// Set by each constructor, so it holds the most recently created instance.
        /// </summary>
        private static StagesControl _generalEditor;
        private readonly List<LockableToggleButton> _buttonsGroup;
        // The stage of each button, in the buttons' order.
        private static readonly ConfigStages[] ButtonStages = { ConfigStages.ChannelEditor, ConfigStages.NodesEditor, ConfigStages.Permissions, ConfigStages.Plans, ConfigStages.Views, ConfigStages.SaveSettings };
        private ConfigStages currentStage;
        private ConfigStages _currentStages = ConfigStages.ChannelEditor;

        public static StagesControl GetGeneralEditor { get { return _generalEditor; } }

        public StagesControl()
        {
            InitializeComponent();
            _generalEditor = this;
            // The list order must match ButtonStages, because stages are mapped to indexes into
            // this list and back.
            _buttonsGroup = new List<LockableToggleButton>()
            {
                bChannels,
                bServers,
                bUsersNGroups,
                bPlans,
                bViews,
                bSettingsApply,
	            
            };
            var configStages = ConfiguratorMain.ConfiguratorBehaviour.DisabledConfigStages;
            if (configStages == null)
                configStages = new List<ConfigStages>();
            if (configStages.Count > 0)
            {
                if (configStages.Contains(ConfigStages.ChannelEditor))
                    bChannels.IsEnabled = false;
                if (configStages.Contains(ConfigStages.NodesEditor))
                    bServers.IsEnabled = false;
                if (configStages.Contains(ConfigStages.Permissions))
                    bUsersNGroups.IsEnabled = false;
                if (configStages.Contains(ConfigStages.Plans))
                    bPlans.IsEnabled = false;
                if (configStages.Contains(ConfigStages.Views))
                    bViews.IsEnabled = false;
                if (configStages.Contains(ConfigStages.SaveSettings))
                    bSettingsApply.IsEnabled = false;
                // Runs inside the constructor, before any outside handler can subscribe, so its
                // practical effect is to make NodesEditor the current stage.
                Button_Checked(bServers, new RoutedEventArgs());
            }
            Loaded += OnLoaded;
        }
        private bool Localized()
        {
            // Returns true when no current language is set or its name, upper-cased, is not RU-RU,
            // so OnLoaded shows the message only for RU-RU.
            return Localization.LocalizationManager.Instance.CurrentLanguage == null || Localization.LocalizationManager.Instance.CurrentLanguage.Name.ToUpper() != "RU-RU";
        }
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (Props.NewsSeen && !Localized())
            {
                // The window grows taller to make room for the message control.
                Height = 720;
                MessageControl.Visibility = Visibility.Visible;
            }
            HelpControl.Visibility = System.Windows.Input.ApplicationCommands.Help.CanExecute(null, this) ? Visibility.Visible : Visibility.Collapsed;
            
            // Initial keyboard focus goes to the first stage button.
            bChannels.Focus();
        }
        public ConfigStages CurrentStage
        {
            get { return _currentStages; }
            set
            {
                // The setter checks and locks the matching button and records the stage
                // that the getter returns.
                var btn = _buttonsGroup[Array.IndexOf(ButtonStages, value)];
                btn.IsChecked = true;
                btn.LockToggle = true;
                _currentStages = value;
                
            }
        }
        private void Button_Checked(object sender, RoutedEventArgs e)
        {
            LockableToggleButton btnClicked = (LockableToggleButton) sender;
            var ind = _buttonsGroup.IndexOf(btnClicked);
            var i = 0;
            btnClicked.LockToggle = true;
            foreach (var lockableToggleButton in _buttonsGroup)
            {
                if (lockableToggleButton != btnClicked)
                {
                    lockableToggleButton.LockToggle = false;
                    lockableToggleButton.IsChecked = false;
                }
                i++;
            }
            var checkedMode = StageChanged;
	        
            // The stage is taken from the button's position in the list, which relies on the list
            // order matching ButtonStages.
            _currentStages = ButtonStages[ind];
	        if (checkedMode != null)
		        checkedMode(this, new EventArg<ConfigStages>(ButtonStages[ind]));
        }
        
        private void ButtonHelp_OnClick(object sender, RoutedEventArgs e)
        {
            // Finds the button for the current stage and executes Help with it as the target, so
            // the help handler can tell which stage is active.
            var help = _buttonsGroup[Array.IndexOf(ButtonStages, _currentStages)];
            if (help == null) System.Windows.Input.ApplicationCommands.Help.Execute(null, this);
            System.Windows.Input.ApplicationCommands.Help.Execute(null, help);
        }

        public event EventHandler<EventArg<ConfigStages>> StageChanged;
    }
}
