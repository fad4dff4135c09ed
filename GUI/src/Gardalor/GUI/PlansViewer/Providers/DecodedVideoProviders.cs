using Gardalor.GUI.DecodedVideo;

namespace Gardalor.GUI.PlansViewer.Providers
{
    /// <summary>The decoded live video that the plans' live field-of-view pictures take: the view of the plans registers it.</summary>
    public static class DecodedVideoProviders
    {
        private static readonly object Sync = new object();
        private static DecodedVideoProvider _current;

        /// <summary>The provider registered last, or null.</summary>
        public static DecodedVideoProvider Current
        {
            get
            {
                lock (Sync)
                    return _current;
            }
        }

        /// <summary>Takes the provider in place of the one registered before.</summary>
        public static void Register(DecodedVideoProvider provider)
        {
            lock (Sync)
                _current = provider;
        }
    }
}
