/*
 * Modal dialog that collects a port as raw text and reports only the user's choice: OK sets
 * DialogResult true, Cancel sets it false. It does no parsing or validation itself; the caller
 * reads PortStr after the dialog closes and converts it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gardalor.GUI;

namespace Configurator.ConfigStorage
{
    /// <summary>
    /// Логика взаимодействия для ChangeServerPortWindow.xaml
    /// </summary>
    public partial class ChangeServerPortWindow : Window
    {
        /// <summary>
        /// Held as a string with an empty default, so whatever the user types, even non-numeric
        /// text, is kept until the caller parses it.
        /// </summary>
        public static readonly DependencyProperty PortStrProperty =
            DependencyProperty.Register("PortStr", typeof(string), typeof(ChangeServerPortWindow), new PropertyMetadata(""));

        public static readonly DependencyProperty OkCommandProperty =
            DependencyProperty.Register("OkCommand", typeof(ICommand), typeof(ChangeServerPortWindow), new PropertyMetadata(null));
        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(ChangeServerPortWindow), new PropertyMetadata(null));

        /// <summary>
        /// Строковое представление порта.
        /// </summary>
        public string PortStr
        {
            get => (string)GetValue(PortStrProperty);
            set => SetValue(PortStrProperty, value);
        }

        public ICommand OkCommand
        {
            get
            {
                return (ICommand)GetValue(OkCommandProperty);
            }
            set
            {
                SetValue(OkCommandProperty, value);
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return (ICommand)GetValue(CancelCommandProperty);
            }
            set
            {
                SetValue(CancelCommandProperty, value);
            }
        }

        /// <summary>
        /// Инициализировать окно задания нового порта сервера.
        /// </summary>
        public ChangeServerPortWindow()
        {
            InitializeComponent();

            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return that value.
            OkCommand = new RelayCommand(o =>
            {
                DialogResult = true;
            });

            CancelCommand = new RelayCommand(o =>
            {
                DialogResult = false;
            });
        }
    }
}
