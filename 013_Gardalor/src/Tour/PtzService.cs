using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Tour
{
    /// <summary>The PTZ tours of a channel: the tour that runs and the position it reached (saved with the server's state).</summary>
    public class PtzService
    {
        private List<PtzTour> _tours = new List<PtzTour>();

        public event EventHandler<PtzTourEventArgs> ServerPosChange;

        public event EventHandler<PtzTourEventArgs> ServerTourChange;

        public Guid ActiveTourId { get; private set; }

        public int Position { get; private set; }

        public void SetTours(List<PtzTour> tours) => _tours = tours ?? new List<PtzTour>();

        public void SetPositionTour(Guid tourId, int position, bool notify)
        {
            if (_tours.All(t => t.Id != tourId))
                return;
            ActiveTourId = tourId;
            Position = position;
            ServerTourChange?.Invoke(this, new PtzTourEventArgs(tourId, position));
            ServerPosChange?.Invoke(this, new PtzTourEventArgs(tourId, position));
        }
    }

    public class PtzTourEventArgs : EventArgs
    {
        private readonly Guid _tourId;
        private readonly int _position;

        public PtzTourEventArgs(Guid tourId, int position)
        {
            _tourId = tourId;
            _position = position;
        }

        public Guid GetLastTourId() => _tourId;

        public int GetLastTouredPosition() => _position;
    }
}
