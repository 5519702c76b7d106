/*
 * Reads up to BATCH_SIZE pending order-debt and income rows through the shared _dbContext. It then
 * loads only the workers, customers and terminals those rows reference into id-keyed dictionaries
 * and wraps each row in a DTO built from the row plus those lookups. When nothing is pending, it
 * returns an empty sequence without the extra queries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Synchronization.Api.Contracts.Models.V2;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Builders
{
    /// <summary>
    /// Билдер для моделей отправки сущностей локальному серверу.
    /// </summary>
    public partial class SynchronizationModelBuilder : ISynchronizationModelBuilder
    {
        /// <summary>
        /// Takes at most BATCH_SIZE rows with NeedSync set, in whatever order the database returns
        /// them, since no ordering is applied.
        /// </summary>
        public async Task<IEnumerable<IDto>> BuildOrdersDebts()
        {
            // Отбираем записи с заказами, которые были зарегистрированы на кассе, как долг
            var orderDebts = await _dbContext.OrderDebts
                .Where(x => x.NeedSync)
                .Take(BATCH_SIZE)
                .ToListAsync();

            if (!orderDebts.Any())
                return Enumerable.Empty<OrderDebtDto>();

            // Distinct ids keep the Contains lists short; for example, three debts by workers 5, 5
            // and 7 give [5, 7].
            var workerIds = orderDebts.Select(o => o.WorkerId).Distinct().ToList();
            var customerIds = orderDebts.Select(o => o.CustomerId).Distinct().ToList();
            
            var workers = await _dbContext.Workers
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new
                {
                    w.Id,
                    w.ArticulId
                })
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

            // The dictionary value is the projected object holding PhoneNumber and FIO, so each
            // DTO reads only those customer fields.
            var customers = await _dbContext.Customers
                .Where(c => customerIds.Contains(c.Id))
                .Select(c => new
                {
                    c.Id,
                    c.PhoneNumber,
                    c.FIO
                })
                .ToDictionaryAsync(c => c.Id);

            // Select is lazy, so the DTOs are created only when the caller enumerates the result,
            // using the dictionaries already filled above.
            return orderDebts.Select(o => new OrderDebtDto(o, workers, customers));
        }


        public async Task<IEnumerable<IDto>> BuildIncomes()
        {
            // Pending incomes are those with IsSync false, the opposite flag sense from order
            // debts.
            var incomes = await _dbContext.Incomes
                .Where(x => !x.IsSync)
                .Take(BATCH_SIZE)
                .ToListAsync();

            if (!incomes.Any())
                return Enumerable.Empty<IncomeDto>();

            var workerIds = incomes.Select(o => o.WorkerId).Distinct().ToList();
            var generatorIds = incomes.Select(o => o.GeneratorId).Distinct().ToList();

            var workers = await _dbContext.Workers
                .Where(w => workerIds.Contains(w.Id))
                .Select(w => new
                {
                    w.Id,
                    w.ArticulId
                })
                .ToDictionaryAsync(w => w.Id, w => w.ArticulId);

            // GeneratorId values are matched against Terminals, mapping each terminal Id to its
            // ArticulId.
            var terminals = await _dbContext.Terminals
                .Where(c => generatorIds.Contains(c.Id))
                .Select(c => new
                {
                    c.Id,
                    c.ArticulId
                })
                .ToDictionaryAsync(c => c.Id, c => c.ArticulId);

            return incomes.Select(o => new IncomeDto(o, workers, terminals));
        }
    }
}
