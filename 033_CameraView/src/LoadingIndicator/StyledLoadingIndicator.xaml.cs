/*
 * Wraps an inner loading indicator with a status area. StartAnimation and StopAnimation start or
 * stop the inner animation and show or hide StatusGrid together. StatusText raises PropertyChanged
 * so bound text refreshes.
 */
namespace CameraView.LoadingIndicator
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    public partial class StyledLoadingIndicator : INotifyPropertyChanged
    {
        #region Properties

        private string _statusText;

        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                // Raised on every assignment, even when the value is unchanged.
                OnPropertyChanged("StatusText");
            }
        }

        #endregion

        #region Constructors

        public StyledLoadingIndicator()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public void StartAnimation()
        {
            loadingIndicator1.StartAnimation();
            StatusGrid.Visibility = Visibility.Visible;
        }

        public void StopAnimation()
        {
            loadingIndicator1.StopAnimation();
            StatusGrid.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps the invoked handler from becoming null if the last
            // subscriber detaches between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
