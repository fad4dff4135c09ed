using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GUISDK.Helpers
{
    /// <summary>A control whose items can be dragged: it names the item under a mouse press.</summary>
    public interface IDragAndDropable
    {
        UserControl DragAndDropableUserControl { get; }

        /// <summary>The item pressed on, or null where no drag may start.</summary>
        DragAndDropableItem GetItemByMouseButtonDown(object sender, MouseButtonEventArgs e);
    }

    /// <summary>What a drag carries (the drop target reads it by its type): the item's id and an element whose
    /// DataContext is the dragged item.</summary>
    public class DragAndDropableItem
    {
        public Guid Id { get; set; }

        public FrameworkElement Content { get; set; }
    }

    /// <summary>
    /// Starts a drag from an <see cref="IDragAndDropable"/> control: a left press names the item, a move past the
    /// system's drag distance with the button held drags it (copy or move, the target decides).
    /// </summary>
    public class DragAndDropHelper : IDisposable
    {
        private readonly UserControl _control;
        private readonly IDragAndDropable _source;
        private DragAndDropableItem _pressedItem;
        private Point _pressPoint;

        public DragAndDropHelper(IDragAndDropable source)
        {
            _source = source;
            _control = source.DragAndDropableUserControl;
            _control.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            _control.PreviewMouseMove += OnPreviewMouseMove;
            _control.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
        }

        public event Action DragAndDropStarted;

        public event Action DragAndDropFinished;

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedItem = _source.GetItemByMouseButtonDown(sender, e);
            _pressPoint = e.GetPosition(_control);
        }

        private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _pressedItem = null;
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_pressedItem == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            Vector shift = e.GetPosition(_control) - _pressPoint;
            if (Math.Abs(shift.X) <= SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(shift.Y) <= SystemParameters.MinimumVerticalDragDistance)
                return;
            DragAndDropableItem item = _pressedItem;
            _pressedItem = null;
            DragAndDropStarted?.Invoke();
            try
            {
                DragDrop.DoDragDrop(_control, new DataObject(item), DragDropEffects.Copy | DragDropEffects.Move);
            }
            finally
            {
                DragAndDropFinished?.Invoke();
            }
        }

        public void Dispose()
        {
            _control.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            _control.PreviewMouseMove -= OnPreviewMouseMove;
            _control.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
        }
    }
}
