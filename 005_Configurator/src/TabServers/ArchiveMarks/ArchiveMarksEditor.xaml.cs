/*
 * Code-behind for the archive marks editor: after each list box selection change it scrolls the
 * selected item into view, and it does nothing when the sender is not a ListBox or the selection
 * is empty.
 */
using System.Windows.Controls;

namespace Configurator.TabServers.ArchiveMarks
{
    /// <summary>
    /// Взаимодействие с ArchiveMarksEditor.xaml
    /// </summary>
    internal partial class ArchiveMarksEditor : UserControl
    {
        internal ArchiveMarksEditor()
        {
            InitializeComponent();
        }

        private void SelectorOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox?.SelectedItem != null)
                listBox.ScrollIntoView(listBox.SelectedItem);
        }
    }
}
