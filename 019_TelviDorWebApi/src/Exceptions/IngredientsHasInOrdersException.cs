/*
 * Exception type that carries no message or data.
 */
using System;

namespace TelviDor.WebApi.Exceptions
{
    public class IngredientsHasInOrdersException : System.Exception
    {
        public IngredientsHasInOrdersException()
        {
            
        }
    }
}
