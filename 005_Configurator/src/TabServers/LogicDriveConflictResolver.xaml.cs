/*
 * Lets the user resolve a logical drive conflict by choosing append, delete or cancel. Each choice
 * stores the pressed button in UserClickedButton and closes the enclosing window, so the caller
 * reads the field afterwards; it stays None if the window is closed any other way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Gardalor.GUI;
using Common.Helpers;

namespace Configurator.TabServers
{
    public partial class LogicDriveConflictResolver
    {
        public ClickedButton UserClickedButton = ClickedButton.None;
        public string DeleteWarningText;

        public string DescriptionText
        {
            get { return Description.Text; }
            set { Description.Text = value; }
        }

        public LogicDriveConflictResolver()
        {
            InitializeComponent();
        }

        private void AppendToArchive_Click(object sender, RoutedEventArgs e)
        {
            UserClickedButton = ClickedButton.Append;
            GUIcommon.FindAncestor<Window>(this).Close();
        }

        private void DeleteArchive_Click(object sender, RoutedEventArgs e)
        {
            // Delete requires a non-empty DeleteWarningText and the user's confirmation; otherwise
            // the field is unchanged and the window stays open.
            if (!string.IsNullOrEmpty(DeleteWarningText) &&
                GUIcommon.ConfirmDlg(this, DeleteWarningText))
            {
                UserClickedButton = ClickedButton.Delete;
                GUIcommon.FindAncestor<Window>(this).Close();
            }
        }

        private void CancelArchive_Click(object sender, RoutedEventArgs e)
        {
            UserClickedButton = ClickedButton.Cancel;
            GUIcommon.FindAncestor<Window>(this).Close();
        }

        public enum ClickedButton
        {
            None = 0,
            Append = 1,
            Delete = 2,
            Cancel = 3,
        }

        /// <summary>
        /// Gives initial focus to Cancel; a failure to focus is only logged.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                CancelArchive.Focus();
            }
            catch (Exception ex)
            {
                Trace.Log(ex, "guisdpsdpsdoscdcx xk");
            }
        }
    }
}
