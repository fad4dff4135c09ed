/*
 * Backs the messenger window. It owns the send-box view model and listens to the sender's
 * NewMessageEvent. For every reported message it brings the window up and appends a
 * DisplayedMessageViewModel. The view sees messages only through a read-only wrapper over the
 * private collection.
 */
namespace Configurator.OtrsMessenger
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using GUISDK;

    internal class MessengerViewModel : INotifyPropertyChanged
    {
        private readonly SendMessageViewModel _sendMessageViewModel;
        private readonly IMessengerWindow _messengerWindow;

        /// <summary>
        /// The wrapper is created once in the constructor and reflects every addition to _messages,
        /// which only this class makes.
        /// </summary>
        public ReadOnlyObservableCollection<DisplayedMessageViewModel> Messages { get; private set; }

        public SendMessageViewModel SendMessageViewModel
        {
            get
            {
                return _sendMessageViewModel;
            }
        }

        private readonly ObservableRangeCollection<DisplayedMessageViewModel> _messages = new ObservableRangeCollection<DisplayedMessageViewModel>();

        public MessengerViewModel(IMessageSender messageSender, IMessengerWindow messengerWindow)
        {
            _messengerWindow = messengerWindow;
            Messages = new ReadOnlyObservableCollection<DisplayedMessageViewModel>(_messages);
            
            _sendMessageViewModel = new SendMessageViewModel(messageSender);
            // The handler ignores IsIncoming, so the window is shown for every reported message,
            // whether sent or received.
            messageSender.NewMessageEvent += receiver_NewMessageEvent;
        }

        private void receiver_NewMessageEvent(object sender, NewMessageEventArgs e)
        {
            // This runs on whichever thread raised the event; no marshalling happens here.
            _messengerWindow.ShowWindow();
            var displayedMessageViewModel = new DisplayedMessageViewModel(e.Message, e.IsIncoming);
            _messages.Add(displayedMessageViewModel);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
