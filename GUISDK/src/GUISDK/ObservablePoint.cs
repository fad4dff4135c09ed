using System.ComponentModel;
using System.Windows;

namespace GUISDK
{
    /// <summary>A point whose X and Y tell their changes, for the editors that move points over a picture.</summary>
    public class ObservablePoint : INotifyPropertyChanged
    {
        private double _x;
        private double _y;

        public ObservablePoint()
        {
        }

        public ObservablePoint(Point point)
        {
            _x = point.X;
            _y = point.Y;
        }

        public double X
        {
            get { return _x; }
            set { SetField(ref _x, value, nameof(X)); }
        }

        public double Y
        {
            get { return _y; }
            set { SetField(ref _y, value, nameof(Y)); }
        }

        public Point GetPoint()
        {
            return new Point(_x, _y);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void SetField(ref double field, double value, string name)
        {
            if (field.Equals(value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
