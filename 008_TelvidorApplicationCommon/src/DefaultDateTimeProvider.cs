/*
 * Supplies the local system clock, not UTC, through IDateTimeService.
 */
using System;

namespace Telvidor.Application.Common
{
    public class DefaultDateTimeProvider : IDateTimeService
    {
        public DateTime Now => DateTime.Now;
    }
}
