/*
 * Exception type whose GetStatus always reports -1 as the status.
 */
using System;

namespace bririlin.unity.io
{
    public class ConnectionException : System.Exception
    {
        public ConnectionException()
        {
        }

        public int GetStatus()
        {
            return -1;
        }
    }
}
