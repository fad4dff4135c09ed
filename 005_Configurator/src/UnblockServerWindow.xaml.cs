/*
 * A window that raises UnblockButtonClicked when UnblockServer is called, as the unblock page
 * inside it does on a click.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Gardalor.GUI;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for UnblockServerWindow.xaml
    /// </summary>
    public partial class UnblockServerWindow : Window
    {
        public UnblockServerWindow()
        {
            InitializeComponent();
        }

        public void UnblockServer()
        {
            // With no subscribers the call does nothing.
            if (UnblockButtonClicked != null)
            {
                UnblockButtonClicked(this, new EventArgs());
            }
        }

        public event EventHandler UnblockButtonClicked;
    }
}
