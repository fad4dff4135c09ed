/*
 * Attached property that, when set on a Button, adds a Click handler. On each click the handler
 * closes the hosting window by setting the window's DialogResult to the value attached to that
 * button at click time.
 */
using System.Windows;
using System.Windows.Controls;

namespace PlateRecognition.Client.Configurator.Common
{
    public static class CloseDialogHelper
    {
        public static bool? GetDialogResult(DependencyObject obj)
        {
            return (bool?)obj.GetValue(DialogResultProperty);
        }

        public static void SetDialogResult(DependencyObject obj, bool? value)
        {
            obj.SetValue(DialogResultProperty, value);
        }

        /// <summary>
        /// Each change of the value on an element runs this callback and adds one more Click
        /// handler. All of these handlers read the current value when clicked, so they set the same
        /// result.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                "DialogResult",
                typeof(bool?),
                typeof(CloseDialogHelper),
                new UIPropertyMetadata
                {
                    PropertyChangedCallback = (obj, e) =>
                    {
                        var button = obj as Button;
                        // Setting the property on anything other than a Button fails immediately
                        // with InvalidOperationException.
                        if (button == null)
                        {
                            throw new System.InvalidOperationException(
                                "ButtonHelper.DialogResult is only valid on Button controls");
                        }

                        // Handle button click to set the dialog result
                        button.Click += (sender, e2) =>
                        {
                            // When the button is not inside a window, GetWindow gives null and the
                            // click does nothing.
                            var window = Window.GetWindow(button);
                            if (window != null)
                            {
                                // Setting DialogResult closes a window opened with ShowDialog; WPF
                                // throws if the window was not shown as a dialog.
                                window.DialogResult = GetDialogResult(button);
                            }
                        };
                    }
                });
    }
}
