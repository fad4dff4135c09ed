using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Gardalor.GUI
{
    /// <summary>
    /// Shows one element of a view in a larger container (the editor's full-screen area) and gives it back to where it
    /// was when hidden: a close button, a double click or (when asked) Escape hides it.
    /// </summary>
    public class FullScreenController : IFullScreenController
    {
        private readonly ContentControl _container;
        private readonly bool _hideOnEscape;
        private object _containerContent;
        private DependencyObject _owner;
        private bool _enableDoubleClick;

        public FullScreenController(ContentControl container, bool hideOnEscape)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
            _hideOnEscape = hideOnEscape;
        }

        public event Action FullScreenClosed;
        public event Action PresentedElementHidden;

        public object PresentedUiElement { get; private set; }

        public void Present(object uiElement, bool enableDoubleClick, bool enableManyControlsInsideIfNeeded, bool showCloseButton)
        {
            var element = uiElement as FrameworkElement;
            if (element == null)
                return;
            Hide();
            _owner = element.Parent;
            Detach(element, _owner);
            _containerContent = _container.Content;
            _enableDoubleClick = enableDoubleClick;
            var frame = new Grid();
            frame.Children.Add(element);
            if (showCloseButton)
            {
                var close = new Button { Content = "X", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(4) };
                close.Click += (s, e) => Hide();
                frame.Children.Add(close);
            }
            frame.MouseLeftButtonDown += OnMouseDown;
            frame.KeyDown += OnKeyDown;
            PresentedUiElement = element;
            _container.Content = frame;
            frame.Focusable = true;
            frame.Focus();
        }

        public void Hide()
        {
            var element = PresentedUiElement as FrameworkElement;
            if (element == null)
                return;
            PresentedUiElement = null;
            var frame = (Grid)_container.Content;
            frame.MouseLeftButtonDown -= OnMouseDown;
            frame.KeyDown -= OnKeyDown;
            frame.Children.Remove(element);
            _container.Content = _containerContent;
            _containerContent = null;
            Attach(element, _owner);
            _owner = null;
            PresentedElementHidden?.Invoke();
            FullScreenClosed?.Invoke();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_enableDoubleClick && e.ClickCount == 2)
                Hide();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (_hideOnEscape && e.Key == Key.Escape)
                Hide();
        }

        private static void Detach(UIElement element, DependencyObject owner)
        {
            if (owner is Decorator decorator)
                decorator.Child = null;
            else if (owner is Panel panel)
                panel.Children.Remove(element);
            else if (owner is ContentControl content)
                content.Content = null;
        }

        private static void Attach(UIElement element, DependencyObject owner)
        {
            if (owner is Decorator decorator)
                decorator.Child = element;
            else if (owner is Panel panel)
                panel.Children.Add(element);
            else if (owner is ContentControl content)
                content.Content = element;
        }
    }
}
