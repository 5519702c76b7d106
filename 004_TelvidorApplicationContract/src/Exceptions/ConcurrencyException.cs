/*
 * Exception that carries only a message, which is passed unchanged to the base Exception.
 */
using System;

namespace Telvidor.Application.Contract.Exceptions;
public class ConcurrencyException: Exception
{
    public ConcurrencyException(string message) : base(message) { }

}
