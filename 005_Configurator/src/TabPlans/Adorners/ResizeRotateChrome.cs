/*
 * Defines WPF controls that draw designer-item chrome. Each control looks up a default style keyed
 * by its own type. SizeAdorner hosts a SizeChrome over a ContentControl and makes that item the
 * chrome's DataContext, so the chrome's template can bind to it. DoubleFormatConverter rounds
 * doubles for display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace Configurator.TabPlans.Adorners
{
    public class ResizeRotateChrome : Control
    {
        /// <summary>
        /// The property is registered as attached but also read and written through the instance
        /// wrapper below, and its default value is false.
        /// </summary>
        public static readonly DependencyProperty SizeThumbsVisibilityProperty
            = DependencyProperty.RegisterAttached("SizeThumbsVisibility", typeof (bool), typeof (ResizeRotateChrome));

        public bool SizeThumbsVisibility
        {
            get { return (bool)GetValue(SizeThumbsVisibilityProperty); }
            set { SetValue(SizeThumbsVisibilityProperty, value); }
        }

        static ResizeRotateChrome()
        {
            // Overriding the default style key makes WPF look up a theme style keyed by this type,
            // not by Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeRotateChrome),
                new FrameworkPropertyMetadata(typeof(ResizeRotateChrome)));
        }
    }

    public class ResizeChrome : ResizeRotateChrome
    {
        static ResizeChrome()
        {
            // Without its own key, ResizeChrome would share the style of ResizeRotateChrome.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ResizeChrome),
                new FrameworkPropertyMetadata(typeof (ResizeChrome)));
        }
    }

    public class SizeAdorner : Adorner
    {
        private readonly SizeChrome _chrome;
        private readonly VisualCollection _visuals;

        public SizeAdorner(ContentControl designerItem)
            : base(designerItem)
        {
            SnapsToDevicePixels = true;

            // Setting DataContext to the designer item lets the chrome template bind straight to
            // that item's properties.
            _chrome = new SizeChrome
            {
                DataContext = designerItem
            };

            // A VisualCollection created with this adorner as parent makes the chrome a visual
            // child. VisualChildrenCount and GetVisualChild below must report it, or WPF will not
            // render it.
            _visuals = new VisualCollection(this)
                           {
                               _chrome
                           };
        }

        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The chrome is stretched over the whole adorner area, starting at the adorned item's
            // top-left corner.
            _chrome.Arrange(new Rect(new Point(0, 0), arrangeBounds));

            return arrangeBounds;
        }


    }

    public class SizeChrome : Control
    {
        static SizeChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SizeChrome),
                new FrameworkPropertyMetadata(typeof(SizeChrome)));
        }

    }

    public class DoubleFormatConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double, or the cast throws. Math.Round rounds halves to
            // even, so 2.5 shows as 2 and 3.5 as 4.
            return Math.Round((double) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
