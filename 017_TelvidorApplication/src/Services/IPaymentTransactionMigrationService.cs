/*
 * Contract for migrating historical payment transactions, exposing the migration date used.
 */
using System;
using System.Threading.Tasks;
using TelviDor.Shared.Responses;

namespace Telvidor.Application.Services
{
    public interface IPaymentTransactionMigrationService
    {
        DateTime GetMigrationDate();
        Task<Result> MigrateHistoricalData();
    }
}
