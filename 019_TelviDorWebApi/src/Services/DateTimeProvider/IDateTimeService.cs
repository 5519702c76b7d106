/*
 * Supplies the current time through an injectable service rather than a direct clock read.
 */
using System;

namespace TelviDor.WebApi.Services.DateTimeProvider
{
    public interface IDateTimeService
    {
        DateTime Now { get; }
    }
}
