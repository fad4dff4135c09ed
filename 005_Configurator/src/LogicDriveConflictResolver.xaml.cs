/*
 * Offers append, delete or cancel for a drive conflict. The chosen button is recorded in
 * UserClickedButton and the host window is closed. DescriptionText writes straight into the
 * Description control.
 */
using System;
using System.Windows;
using Gardalor.GUI;

namespace Configurator
{
    public partial class LogicDriveConflictResolver
    {
        public enum ClickedButton
        {
            None,
            Append,
            Delete,
            Cancel
        }

        /// <summary>
        /// Stays None when the window closes without one of the three buttons being used.
        /// </summary>
        public ClickedButton UserClickedButton;
        public string DeleteWarningText;

        public string DescriptionText
        {
            get { return Description.Text; }
            set{ Description.Text = value;}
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
            // Delete needs a non-empty warning and the user's confirmation. Otherwise no choice is
            // recorded and the window stays open.
            if (!string.IsNullOrEmpty(DeleteWarningText) && GUIcommon.ConfirmDlg(this, DeleteWarningText))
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

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus starts on Cancel. A failure to focus is reported and swallowed, so loading
                // goes on.
                CancelArchive.Focus();
            }
            catch (Exception exc)
            {
                exc.ReportAndEatException("guisdpsdpsdoscdcx xk");
            }
        }
    }
}
