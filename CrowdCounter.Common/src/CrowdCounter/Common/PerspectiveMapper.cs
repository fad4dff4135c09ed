using Gardalor.Analysis;

namespace CrowdCounter.Common
{
    /// <summary>
    /// Height of a person at a row of the frame, from the channel's perspective: two places (X, Y in fractions of the
    /// frame) with the height of a person standing there (H, in fractions of the frame height), the height changing
    /// linearly with the row between and beyond them.
    /// </summary>
    public class PerspectiveMapper
    {
        private readonly PerspectiveSettings _settings;

        public PerspectiveMapper(PerspectiveSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// A person's height in rows at row <paramref name="row"/> of an area <paramref name="areaHeight"/> rows
        /// high; 0 when there is no perspective (or its two places are on one row), never below 0.
        /// </summary>
        public double HeightOnLine(double areaHeight, double row, double column)
        {
            if (_settings == null || _settings.Y1 == _settings.Y2)
                return 0;
            double relRow = row / areaHeight;
            double relHeight = _settings.H1 + (_settings.H2 - _settings.H1) * (relRow - _settings.Y1) / (_settings.Y2 - _settings.Y1);
            return relHeight > 0 ? relHeight * areaHeight : 0;
        }

        /// <summary>
        /// The person height to measure an object against: the perspective's at the object's foot row on a map
        /// <paramref name="areaHeight"/> rows high, or <paramref name="fallbackHeight"/> where the perspective gives none.
        /// </summary>
        public double ChooseBest(int areaHeight, int footRow, double fallbackHeight)
        {
            double height = HeightOnLine(areaHeight, footRow, 0);
            return height > 0 ? height : fallbackHeight;
        }
    }
}
