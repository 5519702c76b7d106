/*
 * Defines an exception that carries no message or data and is built only through the parameterless
 * base constructor.
 */
using System;

namespace Telvidor.Data.Schedule.Exceptions
{
    public class TimeLimitMinimumDurationException : Exception
    {
        public TimeLimitMinimumDurationException() : base()
        {

        }
    }
}
