/*
 * Defines ApiException with the usual no-argument, message, and message-plus-inner-exception
 * constructors, and an ErrorData type that holds a single Error string.
 */
using System;

namespace TelviDor.API.Exceptions
{
    public class ApiException : Exception
    {
        public ApiException()
        {
        }

        public ApiException(string message) : base(message)
        { }

        public ApiException(string message, Exception inner) : base(message, inner) { }
    }

    class ErrorData
    {
        public string Error { get; set; }
    }
}
