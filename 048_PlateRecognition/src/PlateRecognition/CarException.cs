using System;

namespace PlateRecognition
{
    /// <summary>
    /// The failure of a plate recognition plug-in (engine not usable, request not served), missing from the
    /// repository and written from its callers in 046, 052 and 029.
    /// </summary>
    [Serializable]
    public class CarException : Exception
    {
        public CarException(string message)
            : base(message)
        {
        }

        public CarException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
