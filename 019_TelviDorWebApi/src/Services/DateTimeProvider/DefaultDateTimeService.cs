/*
 * Gives the current local time to IDateTimeService through DateTime.Now.
 */
using System;

namespace TelviDor.WebApi.Services.DateTimeProvider
{
    public class DefaultDateTimeService : IDateTimeService
    {
        public DateTime Now => DateTime.Now;
    }
}
