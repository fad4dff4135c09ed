/*
 * Panoramic mode carrying an area number that defaults to 1. Every instance gets the same fixed
 * resource-key name, so base equality treats all of them as equal whatever their AreaNumber.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Режим панорамирования.
    /// </summary>
    [Serializable]
    public class PanoramicModeAreaNumber : PanoramicMode
    {
        private int _areaNumber;

        public PanoramicModeAreaNumber(int areaNumber = 1)
            : base("Plugins.Cameras.PanoramicModeAreaNumber")
        {
            _areaNumber = areaNumber;
        }

        /// <summary>
        /// Номер области.
        /// </summary>
        public int AreaNumber
        {
            get { return _areaNumber; }
            set { _areaNumber = value; }
        }
    }
}
