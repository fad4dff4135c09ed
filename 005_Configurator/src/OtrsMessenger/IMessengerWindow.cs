namespace Configurator.OtrsMessenger
{
    /// <summary>The chat window as its view model shows it (MessengerWindow).</summary>
    internal interface IMessengerWindow
    {
        void ShowWindow();
    }
}
