/*
 * Exception type for API failures; all three constructors pass the message and inner exception
 * straight to System.Exception.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts
{
    public class ApiException : Exception
    {
        public ApiException()
        {
        }

        public ApiException(string message) : base(message)
        {
        }

        public ApiException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
