/*
 * JSON body of every failed API request, holding one message; the empty constructor allows
 * creating one without a message.
 */
using System;

namespace Gardalor.ClientServer.Rest.Objects
{
    [Serializable]
    public class RestErrorDescription
    {
        public string ErrorMessage;

        public RestErrorDescription()
        {
        }

        public RestErrorDescription(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }
}
