/*
 * WPF control for a two-option choice screen whose texts depend on which kind of key was found and
 * whether it is activated. Eight string dependency properties hold the caption, the header, and
 * the texts and hints for a default and an alternative mode. When the DataContext becomes a
 * ChoiceDefaultOrAlternativeVm, OnDataContextChanged picks localized strings for its DialogType
 * and inserts the key id. Any other DataContext leaves the texts as they were.
 */
using System.Windows;
using System.Windows.Controls;
using Localization.Strings.Configurator;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Диалог выбора: автоматическая или ручная активация
    /// </summary>
    public partial class ChoiceDefaultOrAlternativeView : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// Registered on this control with a null default, like the seven properties after it. Each
        /// one has a CLR wrapper below that reads and writes the stored value through GetValue and
        /// SetValue, so code can set it and bindings can observe it.
        /// </summary>
        public static readonly DependencyProperty CaptionTextProperty = DependencyProperty.Register(
            "CaptionText",
            typeof (string),
            typeof (ChoiceDefaultOrAlternativeView),
            new PropertyMetadata(default(string)));

        public static readonly DependencyProperty HeaderTextProperty =
            DependencyProperty.Register("HeaderText", typeof (string), typeof (ChoiceDefaultOrAlternativeView),
                new PropertyMetadata(default(string)));

        public static readonly DependencyProperty DefaultModeTextProperty =
            DependencyProperty.Register("DefaultModeText", typeof (string), typeof (ChoiceDefaultOrAlternativeView),
                new PropertyMetadata(default(string)));

        public static readonly DependencyProperty DefaultModeHintProperty =
            DependencyProperty.Register("DefaultModeHint", typeof (string), typeof (ChoiceDefaultOrAlternativeView),
                new PropertyMetadata(default(string)));

        public static readonly DependencyProperty DefaultModeFatHintProperty =
            DependencyProperty.Register("DefaultModeFatHint", typeof (string), typeof (ChoiceDefaultOrAlternativeView),
                new PropertyMetadata(default(string)));

        public static readonly DependencyProperty AlternativeModeTextProperty =
            DependencyProperty.Register("AlternativeModeText", typeof (string), typeof (ChoiceDefaultOrAlternativeView),
                new PropertyMetadata(default(string)));

        public static readonly DependencyProperty AlternativeModeHintProperty =
            DependencyProperty.Register("AlternativeModeHint", typeof (string), typeof (ChoiceDefaultOrAlternativeView),
                new PropertyMetadata(default(string)));

        public static readonly DependencyProperty AlternativeModeFatHintProperty =
            DependencyProperty.Register("AlternativeModeFatHint", typeof (string),
                typeof (ChoiceDefaultOrAlternativeView),
                new PropertyMetadata(default(string)));

        #endregion

        #region Public properties

        /// <summary>
        /// Assigning through this wrapper, as OnDataContextChanged does, raises the dependency
        /// property change notification, so anything bound to CaptionText updates.
        /// </summary>
        public string CaptionText
        {
            get { return (string) GetValue(CaptionTextProperty); }
            set { SetValue(CaptionTextProperty, value); }
        }

        public string HeaderText
        {
            get { return (string) GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        public string DefaultModeText
        {
            get { return (string) GetValue(DefaultModeTextProperty); }
            set { SetValue(DefaultModeTextProperty, value); }
        }

        public string DefaultModeHint
        {
            get { return (string) GetValue(DefaultModeHintProperty); }
            set { SetValue(DefaultModeHintProperty, value); }
        }

        public string AlternativeModeText
        {
            get { return (string) GetValue(AlternativeModeTextProperty); }
            set { SetValue(AlternativeModeTextProperty, value); }
        }

        public string DefaultModeFatHint
        {
            get { return (string) GetValue(DefaultModeFatHintProperty); }
            set { SetValue(DefaultModeFatHintProperty, value); }
        }

        public string AlternativeModeHint
        {
            get { return (string) GetValue(AlternativeModeHintProperty); }
            set { SetValue(AlternativeModeHintProperty, value); }
        }

        public string AlternativeModeFatHint
        {
            get { return (string) GetValue(AlternativeModeFatHintProperty); }
            set { SetValue(AlternativeModeFatHintProperty, value); }
        }

        #endregion

        #region Constructors

        public ChoiceDefaultOrAlternativeView()
        {
            InitializeComponent();
            // Subscribed in the constructor so the texts are filled each time a view model is
            // assigned, the first time included.
            DataContextChanged += OnDataContextChanged;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The new value is taken from the event args rather than from DataContext. A null or
        /// differently typed value returns early and keeps the texts from the previous view model.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var viewModel = dependencyPropertyChangedEventArgs.NewValue as ChoiceDefaultOrAlternativeVm;
            if (viewModel == null)
            {
                return;
            }

            // All four cases set the same caption, the same recommended automatic-mode text and
            // the same manual-mode text. They differ only in the header and in the default-mode
            // hint. A DialogType outside these four matches no case and leaves every text
            // unchanged.
            switch (viewModel.DialogType)
            {
                case ChoiceDefaultOrAlternativeVm.DialogTypes.FoundUsbKeyActivated:
                    CaptionText = LicenseInstallWindow.ChoiseUsbOrSoftKey;
                    HeaderText = LicenseInstallWindow.ActivatedUsbKeyDetected;
                    DefaultModeText = LicenseInstallWindow.AutoModeRecommended;
                    // The hint is a localized format string filled with the view model's KeyIdStr,
                    // so the shown text names the found key. An activated USB key gets the USB
                    // update hint, and the soft-key and non-activated cases below pick their own
                    // matching format.
                    DefaultModeHint = string.Format(LicenseInstallWindow.UsbUpdateNeedInternet, viewModel.KeyIdStr);
                    AlternativeModeText = LicenseInstallWindow.ManualMode;
                    break;
                case ChoiceDefaultOrAlternativeVm.DialogTypes.FoundSoftKeyActivated:
                    CaptionText = LicenseInstallWindow.ChoiseUsbOrSoftKey;
                    HeaderText = LicenseInstallWindow.ActivatedSoftKeyDetected;
                    DefaultModeText = LicenseInstallWindow.AutoModeRecommended;
                    // Same pattern for an activated soft key: the soft-key update hint, filled
                    // with KeyIdStr.
                    DefaultModeHint =  string.Format(LicenseInstallWindow.SoftUpdateNeedInternet, viewModel.KeyIdStr);
                    AlternativeModeText = LicenseInstallWindow.ManualMode;
                    break;
                case ChoiceDefaultOrAlternativeVm.DialogTypes.FoundUsbKeyNonActivated:
                    CaptionText = LicenseInstallWindow.ChoiseUsbOrSoftKey;
                    HeaderText = LicenseInstallWindow.NonActivatedUsbKeyDetected;
                    DefaultModeText = LicenseInstallWindow.AutoModeRecommended;
                    // A non-activated key gets an activation hint rather than an update hint; here
                    // the USB one, with KeyIdStr inserted.
                    DefaultModeHint = string.Format(LicenseInstallWindow.UsbActivateNeedInternet, viewModel.KeyIdStr);
                    AlternativeModeText = LicenseInstallWindow.ManualMode;
                    break;
                case ChoiceDefaultOrAlternativeVm.DialogTypes.FoundSoftKeyNonActivated:
                    CaptionText = LicenseInstallWindow.ChoiseUsbOrSoftKey;
                    HeaderText = LicenseInstallWindow.NonActivatedSoftKeyDetected;
                    DefaultModeText = LicenseInstallWindow.AutoModeRecommended;
                    // Non-activated soft key: the soft-key activation hint, with KeyIdStr
                    // inserted.
                    DefaultModeHint = string.Format(LicenseInstallWindow.SoftActivateNeedInternet, viewModel.KeyIdStr);
                    AlternativeModeText = LicenseInstallWindow.ManualMode;
                    break;
            }
        }

        #endregion
    }
}
