using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using GUISDK.Controls;
using GUISDK.Helpers;
using GUISDK.Themes;

namespace Gardalor.GUI
{
    /// <summary>
    /// The client's everyday helpers: message boxes, the active window, running code on the UI
    /// thread and finding elements in the element tree.
    /// </summary>
    public static class GUIcommon
    {
        /// <summary>The sound capture device that the user chose last, for the next sound settings.</summary>
        public static Guid SoundCaptureDevicePreferredId { get; set; }

        /// <summary>The grey of the client's dialogs.</summary>
        public static Brush McGray
        {
            get { return StyleDictionary.MainGrayBackgroundBrush; }
        }

        /// <summary>The caption of information boxes.</summary>
        public static string InformationTitle
        {
            get { return Localization.Strings.GUI.GUIcommon.InformationTitle; }
        }

        public static void ShowInfo(string text)
        {
            ShowInfo(null, text);
        }

        /// <summary>Tells the user something over the owner's window; with args the text is a format.</summary>
        public static void ShowInfo(DependencyObject owner, string text, params object[] args)
        {
            if (args != null && args.Length > 0)
                text = string.Format(text, args);
            InvokeIfRequired(() => McMessageBox.Show(owner ?? FindActiveWindow(), text, InformationTitle, McMessageBoxButton.OK, MessageBoxType.Information));
        }

        public static bool ConfirmDlg(string text)
        {
            return ConfirmDlg(null, text);
        }

        /// <summary>Asks the user to confirm; true on Yes.</summary>
        public static bool ConfirmDlg(DependencyObject owner, string text)
        {
            bool result = false;
            InvokeIfRequired(() => result = McMessageBox.ConfirmDlg(owner ?? FindActiveWindow(), text));
            return result;
        }

        /// <summary>Asks the user to confirm under a caption; true on Yes.</summary>
        public static bool ConfirmDlg(DependencyObject owner, string text, string caption)
        {
            bool result = false;
            InvokeIfRequired(() => result = McMessageBox.Show(owner ?? FindActiveWindow(), text, caption, McMessageBoxButton.YesNo, MessageBoxType.Question) == MessageBoxResult.Yes);
            return result;
        }

        public static Window FindActiveWindow()
        {
            return AncestorHelper.FindActiveWindow();
        }

        public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            return AncestorHelper.FindAncestor<T>(current);
        }

        /// <summary>The first element below the parent with that name (any name when empty) and of that type (any type when null).</summary>
        public static DependencyObject FindChild(DependencyObject parent, string name = null, Type type = null)
        {
            if (parent == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var element = child as FrameworkElement;
                bool nameMatches = string.IsNullOrEmpty(name) || (element != null && element.Name == name);
                bool typeMatches = type == null || type.IsInstanceOfType(child);
                if (nameMatches && typeMatches)
                    return child;
                var found = FindChild(child, name, type);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The element of type T under the point, in the coordinates of the reference element.</summary>
        public static T GetItemAtLocation<T>(Point location, UIElement reference) where T : DependencyObject
        {
            var hit = VisualTreeHelper.HitTest(reference, location);
            return hit == null ? null : AncestorHelper.FindAncestor<T>(hit.VisualHit);
        }

        public static void InvokeIfRequired(Action action)
        {
            Invoking.InvokeIfRequired(action);
        }

        public static void BeginInvokeIfRequired(Action action)
        {
            Invoking.BeginInvokeIfRequired(action);
        }

        /// <summary>Brings the main window of a running program (by its file name) to the front; false when none runs.</summary>
        public static bool ActivateMainWindowOfProcess(string exeName)
        {
            var processName = System.IO.Path.GetFileNameWithoutExtension(exeName);
            var process = Process.GetProcessesByName(processName).FirstOrDefault(p => p.MainWindowHandle != IntPtr.Zero);
            if (process == null)
                return false;
            ShowWindow(process.MainWindowHandle, SwRestore);
            SetForegroundWindow(process.MainWindowHandle);
            return true;
        }

        private const int SwRestore = 9;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }
}
