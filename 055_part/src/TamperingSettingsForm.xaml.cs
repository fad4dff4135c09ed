/*
 * Modal WPF window for choosing which tampering checks are enabled, as a combination of
 * TamperingType flags. The constructor binds a view model seeded with the incoming flags, and four
 * bound properties set or remove single flags. OK copies the view model's State into Settings and
 * closes the window. Cancel only closes it, so Settings keeps the constructor value, which the
 * caller reads after ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Tampering.Common;


/// <summary>
/// Логика взаимодействия для TamperingSettingsForm.xaml
/// Тампер @plugin.
/// </summary>
public partial class TamperingSettingsWindow : Window
{
    /// <summary>
    /// Holds the result and equals the input flags until OK is clicked.
    /// </summary>
    private TamperingType _settings;

    public TamperingSettingsWindow(TamperingType defectSettings)
    {
        InitializeComponent();

        var viewModel = new TamperingSettingsViewModel(defectSettings);
        DataContext = viewModel;

        _settings = defectSettings;
    }

    public TamperingType Settings => _settings;


    void OK_Click(object sender, RoutedEventArgs e)
    {
        // State reflects the checkbox edits made up to the moment OK is clicked.
        _settings = ((TamperingSettingsViewModel)DataContext).State;
        Close();
    }

    void Cancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    public class TamperingSettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The working copy: every property reads and edits it, and State returns it.
        /// </summary>
        private TamperingType _originalState;
        private TamperingType _state;

        public TamperingType State => _originalState;

        public TamperingSettingsViewModel(TamperingType state)
        {
            _originalState = state;
            _state = state;
        }

        /// <summary>
        /// Reads true only when the Defocusing bit is set. Setting false XORs the bit, so
        /// Defocusing|CameraMoving becomes CameraMoving.
        /// </summary>
        public bool IsDefocusing
        {
            get => (_originalState & TamperingType.Defocusing) == TamperingType.Defocusing;
            set
            {
                if (value)
                    _originalState |= TamperingType.Defocusing;
                else
                    _originalState ^= TamperingType.Defocusing;

                // Raises PropertyChanged so the bound control refreshes.
                OnPropertyChanged("IsDefocusing");
            }
        }
        public bool IsMovedCamera
        {
            get => (_originalState & TamperingType.CameraMoving) == TamperingType.CameraMoving;
            set
            {
                if (value)
                    _originalState |= TamperingType.CameraMoving;
                else
                    _originalState ^= TamperingType.CameraMoving;

                OnPropertyChanged("IsMovedCamera");
            }
        }
        public bool IsLightering
        {
            get => (_originalState & TamperingType.Lightening) == TamperingType.Lightening;
            set
            {
                if (value)
                    _originalState |= TamperingType.Lightening;
                else
                    _originalState ^= TamperingType.Lightening;

                OnPropertyChanged("IsLightering");
            }
        }
        public bool IsCoveredCamera
        {
            get => (_originalState & TamperingType.CameraCovered) == TamperingType.CameraCovered;
            set
            {
                if (value)
                    _originalState |= TamperingType.CameraCovered;
                else
                    _originalState ^= TamperingType.CameraCovered;

                OnPropertyChanged("IsCoveredCamera");
            }
        }

        /// <summary>
        /// Copies the working flags into _state.
        /// </summary>
        public void CommitState()
        {
            _state = _originalState;
        }

        protected void OnPropertyChanged(string info)
        {
            // Copying the handler to a local first keeps an unsubscribe between the null check and
            // the call from turning it null.
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(info));
            }

        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
