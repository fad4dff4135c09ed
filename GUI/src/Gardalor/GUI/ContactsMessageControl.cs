using System.Windows.Controls;

namespace Gardalor.GUI
{
    /// <summary>
    /// The message band that the older configurator's stages bar shows above its pages (StagesControl.MessageControl):
    /// the stages bar only shows or hides it; it holds whatever content it is given.
    /// </summary>
    public class ContactsMessageControl : UserControl
    {
    }
}
