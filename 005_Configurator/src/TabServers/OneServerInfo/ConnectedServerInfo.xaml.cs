/*
 * Code-behind for the connected-server info control; beyond initialization it only redirects
 * mouse-wheel scrolling from the data grid to the enclosing ScrollViewer.
 */
using System.Windows.Controls;
using System.Windows.Input;
using GUISDK.Helpers;

namespace Configurator.TabServers.OneServerInfo
{
	public partial class ConnectedServerInfo : UserControl
	{
		public ConnectedServerInfo()
		{
			InitializeComponent();
		}

		/// <summary>
		/// When the grid has reached its maximum height, within one pixel, the handler returns and
		/// the grid scrolls its own rows; otherwise the wheel moves the outer ScrollViewer and
		/// e.Handled stops the grid from consuming the event.
		/// </summary>
		private void OnDataGridPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Для того чтобы скролл работал даже когда размер грида достиг
			//своей максимальной высоты
			if (DataGrid.ActualHeight + 1 > DataGrid.MaxHeight)
				return;

			var scrollViewer = DataGrid.FindAncestor<ScrollViewer>();
			if (scrollViewer == null)
				return;

			var vertOffset = scrollViewer.VerticalOffset;
			// Delta is positive when the wheel turns up, so subtracting it scrolls up; for example
			// offset 300 and Delta 120 give 180.
			var newRowOffset = vertOffset - e.Delta;
			scrollViewer.ScrollToVerticalOffset(newRowOffset);
			e.Handled = true;
		}
	}
}
