/*
 * Holds one editable message text and raises PropertyChanged for MessageText whenever the stored
 * string actually changes.
 */
namespace Configurator.OtrsMessenger
{
    using System.ComponentModel;

    internal class EditableMessageViewModel : INotifyPropertyChanged
    {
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
                // String == compares by value, so assigning "hi" twice raises the event only once.
                if (_messageText == value)
                {
                    return;
                }
                
                _messageText = value;
                OnPropertyChanged("MessageText");
            }

        }

        #endregion

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so the null check and the call see the same handler list.
            var handler = PropertyChanged;
            if (handler != null) 
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}
