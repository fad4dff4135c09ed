using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GUISDK.Controls;
using GUISDK.Helpers;

namespace GUISDK.GuiEngine
{
    /// <summary>
    /// Shows a view model in a styled window: the view named by its [View] attribute above, the
    /// OK and Cancel buttons that the options ask for below. Closing the window counts as Cancel.
    /// </summary>
    public class WindowPresenter : IWindowPresenter
    {
        private static readonly Dictionary<Type, Rect> Placements = new Dictionary<Type, Rect>();

        public void ShowOkCancel(ViewModelWithOkCancelOptions viewModel, WindowPresenterOptions options)
        {
            var window = new McStyledWindow
            {
                Title = viewModel.Header,
                Owner = AncestorHelper.FindActiveWindow(),
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = CreateContent(viewModel, options.BottomButtons)
            };
            var type = viewModel.GetType();
            Rect placement;
            if (options.SaveWindowPlacement && Placements.TryGetValue(type, out placement))
            {
                window.SizeToContent = SizeToContent.Manual;
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = placement.Left;
                window.Top = placement.Top;
                window.Width = placement.Width;
                window.Height = placement.Height;
            }

            bool done = false;
            Action<bool> onClose = ok =>
            {
                done = true;
                window.Close();
            };
            viewModel.CloseRequested += onClose;
            window.Closing += (s, e) =>
            {
                if (!done && !viewModel.ProcessCancel())
                    e.Cancel = true;
            };
            window.Closed += (s, e) =>
            {
                viewModel.CloseRequested -= onClose;
                if (options.SaveWindowPlacement)
                    Placements[type] = new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight);
                viewModel.Dispose();
            };

            if (options.Modal)
                window.ShowDialog();
            else
                window.Show();
        }

        private static FrameworkElement CreateContent(ViewModelWithOkCancelOptions viewModel, WindowBottomButtons buttons)
        {
            var view = ViewAttribute.CreateView(viewModel) ?? new ContentControl { Content = viewModel };
            if (buttons == WindowBottomButtons.None)
                return view;

            var panel = new DockPanel { LastChildFill = true };
            var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(8) };
            if (buttons != WindowBottomButtons.Cancel)
                buttonPanel.Children.Add(new Button { Content = "OK", MinWidth = 80, IsDefault = true, Command = viewModel.OkCommand });
            if (buttons == WindowBottomButtons.OkCancel || buttons == WindowBottomButtons.Cancel)
                buttonPanel.Children.Add(new Button { Content = "Cancel", MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsCancel = true, Command = viewModel.CancelCommand });
            DockPanel.SetDock(buttonPanel, Dock.Bottom);
            panel.Children.Add(buttonPanel);
            panel.Children.Add(view);
            return panel;
        }
    }
}
