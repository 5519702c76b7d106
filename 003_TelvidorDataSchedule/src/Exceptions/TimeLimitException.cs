/*
 * Plain Exception subclass that only passes its message to the base constructor.
 */
using System;

namespace Telvidor.Data.Schedule.Exceptions
{
    public class TimeLimitException : Exception
    {
        public TimeLimitException(string message) : base(message)
        {

        }
    }
}
