/*
 * Holds one named statistic with a numeric value and an optional tip, for the statistic views to
 * bind to. Name and Tip notify only when their text actually changes. Value notifies on every set,
 * so repeated increments and resets to the same number still reach the view.
 */
namespace Configurator.Diagnostic.StatisticCollector.ViewModel
{
    using Annotations;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    internal class StatisticMessageViewModel : INotifyPropertyChanged
    {
        private string _name;
        private double _value;
        private string _tip;

        public string Name
        {
            get => _name;
            set
            {
                if (value == _name)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged();
            }
        }

        public double Value
        {
            get => _value;
            set
            {
                // There is no equality check, so setting 0 over 0 still raises PropertyChanged.
                _value = value;
                OnPropertyChanged();
            }
        }

        public string Tip
        {
            get => _tip;
            set
            {
                if (value == _tip)
                {
                    return;
                }

                _tip = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
