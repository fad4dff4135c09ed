using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Gardalor.GUI
{
    /// <summary>An image that pulses while something works (IsWorking) and stands still otherwise.</summary>
    public class AnimatedImage : Image
    {
        private bool _isWorking;

        public bool IsWorking
        {
            get { return _isWorking; }
            set
            {
                _isWorking = value;
                BeginAnimation(OpacityProperty, value
                    ? new DoubleAnimation(1, 0.3, TimeSpan.FromMilliseconds(500)) { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever }
                    : null);
            }
        }
    }
}
