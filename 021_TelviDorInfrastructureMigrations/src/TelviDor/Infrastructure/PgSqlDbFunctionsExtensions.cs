using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.Infrastructure;

/// <summary>
/// Extension to add PostgreSQL date_trunc function support to EF Core.
/// </summary>
public static class PgSqlDbFunctionsExtensions
{
    /// <summary>
    /// Database function: date_trunc(part, datetime)
    /// Truncates a timestamp to the specified precision.
    /// </summary>
    public static DateTime DateTrunc(string part, DateTime value)
    {
        // EF Core translates calls inside queries to SQL date_trunc, so this body never runs
        // there; called directly in memory, it always throws.
        throw new InvalidOperationException("This method is for use with EF Core queries only");
    }
}
