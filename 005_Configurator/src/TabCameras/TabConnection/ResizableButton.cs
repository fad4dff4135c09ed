/*
 * A WPF Button with an added IsSmall dependency property, false by default, that XAML styles and
 * triggers can bind to or set.
 */
using System.Windows;
using System.Windows.Controls;

namespace Configurator.TabCameras.TabConnection
{
    internal class ResizableButton : Button
    {
        public static readonly DependencyProperty IsSmallProperty = DependencyProperty.Register("IsSmall", typeof (bool), typeof (ResizableButton), new PropertyMetadata(false));

        public bool IsSmall
        {
            get { return (bool) GetValue(IsSmallProperty); }
            set { SetValue(IsSmallProperty, value); }
        }
    }
}
