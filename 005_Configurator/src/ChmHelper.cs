/*
 * Connects the standard Help command to a compiled help file for every FrameworkElement through a
 * class command binding registered in the static constructor. Help is offered only while the file
 * exists under the root directory in Doc, then a folder named after the current language.
 * Executing it opens the topic named by the HelpIndex attached property of the element the command
 * came from.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Localization;

namespace Configurator
{
    /// <summary>
    ///     HelpIndex attached property 
    /// </summary>
    public class ChmHelper
    {
        private const string HelpRootDir = "Doc";
        private const string HelpFileName = "BravaTixHelp.chm";

        #region HelpIndex

        /// <summary>
        /// Holds a topic name without extension; ".htm" is appended when help is shown.
        /// </summary>
        public static readonly DependencyProperty HelpIndexProperty = DependencyProperty.RegisterAttached("HelpIndex",
                                                                                            typeof (string), typeof (ChmHelper));

        static ChmHelper()
        {
            // This binding is registered only once the static constructor has run, which happens
            // when a static member of ChmHelper, such as HelpIndexProperty, is first used.
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));
        }

        public static void SetHelpIndex(DependencyObject d, string value)
        {
            d.SetValue(HelpIndexProperty, value);
        }

        /// <summary>
        ///     取得设置对象依赖属性
        /// </summary>
        /// <param name="d">使用这个依赖属性的对象实例。编译器会提供一个对象引用。</param>
        /// <returns>出传入的 的 属性的真实值。</returns>
        public static string GetHelpIndex(DependencyObject d)
        {
            return (string)d.GetValue(HelpIndexProperty);
        }

        private static void CanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // The file check runs on each CanExecute query; for senders that are not
            // FrameworkElements CanExecute is left unchanged.
            if(sender is FrameworkElement)
            {
                string path = GetHelpFilePath ();
                args.CanExecute = !string.IsNullOrEmpty(path);
            }
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs args)
        {
            string helpFile = GetHelpFilePath ();
            if(string.IsNullOrWhiteSpace(helpFile))
            {
                return;
            }
            // For example, HelpIndex "Archive" opens "Archive.htm", and a blank value opens
            // "McTopic.htm".
            var helpIndex = GetHelpIndex(args.OriginalSource as DependencyObject);
            if(string.IsNullOrWhiteSpace(helpIndex))
            {
                helpIndex = "McTopic";
            }
            helpIndex += ".htm";
			
            Help.ShowHelp(null, helpFile, HelpNavigator.Topic, helpIndex);
        }

        private static string GetHelpFilePath ()
        {
            string rootDir = AppPaths.GetRootDirectory();
            string currentLanguageString = LocalizationManager.Instance.CurrentLanguage.Name;
            string path = Path.Combine(rootDir, HelpRootDir, currentLanguageString, HelpFileName);
            // A missing file yields String.Empty, which both handlers read as no help available.
            if(!File.Exists(path))
            {
                return String.Empty;
            }
            return path;
        }

        #endregion HelpIndex
    }
}
