using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Gardalor.GUI
{
    /// <summary>
    /// Shows an element (the dragged item's preview) in the adorner layer over the adorned element, moved by
    /// LeftOffset and TopOffset from its top left corner.
    /// </summary>
    public class DragAdorner : Adorner
    {
        private readonly UIElement _content;
        private double _leftOffset;
        private double _topOffset;

        public DragAdorner(UIElement adornedElement, UIElement content) : base(adornedElement)
        {
            _content = content;
            IsHitTestVisible = false;
            AddVisualChild(content);
        }

        /// <summary>With useVisualBrush, shows a picture of the element (which stays where it is in its tree, as the
        /// old camera tree's dragged item does) instead of the element itself; at the opacity given.</summary>
        public DragAdorner(UIElement adornedElement, UIElement content, bool useVisualBrush, double opacity)
            : this(adornedElement, useVisualBrush
                ? new Rectangle { Width = content.RenderSize.Width, Height = content.RenderSize.Height, Fill = new VisualBrush(content) }
                : content)
        {
            _content.Opacity = opacity;
        }

        public double LeftOffset
        {
            get { return _leftOffset; }
            set { _leftOffset = value; UpdatePosition(); }
        }

        public double TopOffset
        {
            get { return _topOffset; }
            set { _topOffset = value; UpdatePosition(); }
        }

        private void UpdatePosition()
        {
            (Parent as AdornerLayer)?.Update(AdornedElement);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _content;

        protected override Size MeasureOverride(Size constraint)
        {
            _content.Measure(constraint);
            return _content.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _content.Arrange(new Rect(_content.DesiredSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(_leftOffset, _topOffset));
            return result;
        }
    }
}
