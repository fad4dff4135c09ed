/*
 * A child window that fills ErrorTextBox from one of three sources: an exception's message and
 * stack trace, a page URI that was not found, or a message with details. OK closes it by setting
 * DialogResult to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CameraViewTest1
{
    public partial class ErrorWindow : ChildWindow
    {
        public ErrorWindow(Exception e)
        {
            InitializeComponent();

            // With a null exception or URI, the text box keeps the text the markup gives it.
            if (e != null)
            {
                ErrorTextBox.Text = e.Message + Environment.NewLine + Environment.NewLine + e.StackTrace;
            }
        }

        public ErrorWindow(Uri uri)
        {
            InitializeComponent();

            if (uri != null)
            {
                ErrorTextBox.Text = "Page not found: \"" + uri.ToString() + "\"";
            }
        }

        public ErrorWindow(String message, String details)
        {
            InitializeComponent();
            ErrorTextBox.Text = message + Environment.NewLine + Environment.NewLine + details;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
