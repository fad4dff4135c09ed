/*
 * View model for the message input. Its command is enabled only for non-blank text. Running it
 * hands the text to the IMessageSender and then empties the box.
 */
namespace Configurator.OtrsMessenger
{
    using System.ComponentModel;
    using System.Windows.Input;

    using Gardalor.GUI;

    internal class SendMessageViewModel : INotifyPropertyChanged
    {
        #region Private methods

        private bool CanExecuteSendMessageCommand(object o)
        {
            // Whitespace-only text counts as empty, so "   " cannot be sent.
            return !string.IsNullOrWhiteSpace(MessageText);
        }

        private void OnSendMessageCommand()
        {
            // Only Text is set; the sender name and time stay null in the object handed to the
            // sender.
            var message = new Message
            {
                Text = MessageText,
            };

            // With OtrsMessageSender this returns before the send completes, so the box is cleared
            // even if sending later fails.
            _messageSender.SendMessage(message);
            // Clearing raises PropertyChanged, and CanExecute stays false until new text is typed.
            MessageText = string.Empty;
        }

        #endregion

        private readonly IMessageSender _messageSender;
        private readonly ICommand _sendMessageCommand;

        #region Bindable Properties

        private string _messageText;

        public string MessageText
        {
            get
            {
                return _messageText;
            }

            set
            {
                if (value == _messageText)
                {
                    return;
                }

                _messageText = value;
                OnPropertyChanged("MessageText");
            }
        }

        public bool CanExecuteCommand { get; set; }

        public ICommand SendMessageCommand 
        { 
            get
            {
                return _sendMessageCommand;
            }
        }
        
        #endregion

        public SendMessageViewModel(IMessageSender messageSender)
        {
            _messageSender = messageSender;
            _sendMessageCommand = new RelayCommand(o => OnSendMessageCommand(), CanExecuteSendMessageCommand);

            // The field starts null, so this assignment counts as a change and leaves MessageText
            // non-null before any binding reads it.
            MessageText = string.Empty;
        }

        #region PropertyChanged
        
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) 
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}
