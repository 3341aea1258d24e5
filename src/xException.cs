/*
 * Exception type whose message starts with the position of the code constructing it, from
 * CallFunctionPos(2), then '|' and the given text.
 */
using System;

namespace AlsaVik
{
    public class xException : Exception
    {
        public xException()
            : base(xDebug.CallFunctionPos(2))
        {
        }

        public xException(string Message)
            : base(xDebug.CallFunctionPos(2) + '|' + Message)
        {
        }

        public xException(string Message, Exception InnerException)
            : base(xDebug.CallFunctionPos(2) + '|' + Message, InnerException)
        {
        }
    }
}
