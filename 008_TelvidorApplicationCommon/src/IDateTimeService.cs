/*
 * Hides reading the current time behind one property, so another clock can be injected.
 */
using System;

namespace Telvidor.Application.Common
{
    public interface IDateTimeService
    {
        DateTime Now { get; }
    }
}
