/*
 * Turns closing the attached window into hiding it, so the same window instance survives and can
 * be shown again.
 */
namespace Configurator.OtrsMessenger
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Interactivity;

    internal class HideOnCloseBehavior : Behavior<Window>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Closing += AssociatedObject_Closing;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Closing -= AssociatedObject_Closing;
        }

        private void AssociatedObject_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling stops the close, and Hide keeps the window object alive and reusable.
            e.Cancel = true;
            AssociatedObject.Hide();
        }
    }
}
