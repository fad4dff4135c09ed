/*
 * Gives every WPF FrameworkElement a Help command that opens a compiled help file for the current
 * UI language, at the topic named by the HelpIndex attached property on the element where the
 * command started. The static constructor registers that property and the class command binding,
 * so the binding exists only once something first touches this class, such as setting HelpIndex.
 * Both handlers look up the file again on each call, and the command stays disabled while no file
 * exists for the current language.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Localization;

namespace Configurator.MainMenu
{
    public class ChmHelper
    {
        private const string HelpRootDir = "Doc";
        private const string HelpFileName = "BravaTixHelp.chm";

        public static readonly DependencyProperty HelpIndexProperty;

        static ChmHelper()
        {
            HelpIndexProperty = DependencyProperty.RegisterAttached("HelpIndex", typeof(string), typeof(ChmHelper));
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));
        }

        public static void SetHelpIndex(DependencyObject d, string value)
        {
            d.SetValue(HelpIndexProperty, value);
        }

        public static string GetHelpIndex(DependencyObject d)
        {
            return (string)d.GetValue(HelpIndexProperty);
        }

        private static void CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if (sender is FrameworkElement)
            {
                var helpFileName = GetHelpFilePath();
                args.CanExecute = !string.IsNullOrEmpty(helpFileName);
            }
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs args)
        {
            var helpFilePath = GetHelpFilePath();

            if (string.IsNullOrWhiteSpace(helpFilePath))
            {
                return;
            }
            
            // The topic comes from the original source element, not from the element handling the
            // command. An empty key falls back to McTopic, which opens McTopic.htm, while
            // HelpIndex set to Cameras opens Cameras.htm.
            var topicKey = GetHelpIndex(args.OriginalSource as DependencyObject);
            if (string.IsNullOrWhiteSpace(topicKey))
            {
                topicKey = "McTopic";
            }
            topicKey += ".htm";
            
            Help.ShowHelp(null, helpFilePath, HelpNavigator.Topic, topicKey);
        }

        private static string GetHelpFilePath()
        {
            var appDir = global::AppPaths.GetAppDirectory();
            var language = LocalizationManager.Instance.CurrentLanguage.Name;
            // Path is app directory\Doc\<language name>\BravaTixHelp.chm, one help file per UI
            // language.
            var helpFilePath = System.IO.Path.Combine(appDir, HelpRootDir, language, HelpFileName);
            if (!System.IO.File.Exists(helpFilePath))
            {
                return string.Empty;
            }
            return helpFilePath;
        }
    }
}
