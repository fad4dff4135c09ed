/*
 * Exception with no message or data; only its type carries meaning.
 */
using System;

namespace Configurator.ConfigStorage
{
    [Serializable]
    public class MeaninglessException : ApplicationException
    {
        public MeaninglessException()
        {
        }
    }
}
