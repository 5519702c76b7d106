/*
 * Exception type that carries only a message, passed straight to the base Exception.
 */
using System;

namespace TelviDor.WebApi.Infrastructure
{
    public class ServerTimeActivationExpiredException : Exception
    {
        public ServerTimeActivationExpiredException(string message) : base(message)
        {
            
        }
    }
}
