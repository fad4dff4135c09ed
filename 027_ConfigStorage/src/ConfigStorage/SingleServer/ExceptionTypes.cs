/*
 * Names three exception categories, numbered 0 to 2 in declaration order.
 */
using Gardalor.Common;

namespace ConfigStorage.SingleServer
{
    enum ExceptionTypes
    {
        AuthException,
        CorruptedException,
        OtherException
    }
}
