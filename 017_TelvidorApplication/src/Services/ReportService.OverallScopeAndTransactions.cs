/*
 * Turns an overall-report query into a ReportScope, then loads the active income and outcome
 * account transactions inside that scope and totals them. The scope is either one worker shift or
 * a date range with an optional shift filter. GetReportScope must run first, because
 * GetTransactions reads only the scope it produces. Totals come per category and transaction type,
 * with subtotals for each category item.
 */
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Telvidor.Application.Services
{
    public partial class ReportService:IReportService
    {
        private async Task<ReportScope> GetReportScope(ReportOverallQuery q)
        {
            // In shift strategy a ShiftId of 0 means the last or active shift; any other value is
            // looked up by id. From and To span the whole DateTime range because the shift alone
            // bounds the data.
            if (q.Strategy == ReportOverallQuery.ShiftStratey)
            {
                WorkerShift workerShift;
                if (q.ShiftId == 0)
                {
                    workerShift = await _dbContext.GetLastOrActiveShift();
                }
                else
                {
                    workerShift = await _dbContext.WorkerShifts.AsNoTracking().FirstOrDefaultAsync(t => t.Id == q.ShiftId);
                }

                if (workerShift != null)
                {
                    return new ReportScope
                    {
                        ByShift = true,
                        ShiftId = workerShift.Id,
                        From = DateTime.MinValue,
                        To = DateTime.MaxValue,
                        OrderType = ((q.OrderType != null) ? ((OrderType?)q.OrderType.Value) : null)
                    };
                }

                // When no shift is found, ByShift stays true with a null ShiftId, which makes
                // GetTransactions return an empty result rather than fall back to dates.
                return new ReportScope
                {
                    ByShift = true,
                    ShiftId = null,
                    From = DateTime.MinValue,
                    To = DateTime.MaxValue,
                    OrderType = ((q.OrderType != null) ? ((OrderType?)q.OrderType.Value) : null)
                };
            }

            // In date strategy a ShiftId of 0 becomes null, meaning no shift filter; any other
            // value also narrows the range to that shift.
            return new ReportScope
            {
                ByShift = false,
                From = q.From,
                To = q.To,
                OrderType = ((q.OrderType != null) ? ((OrderType?)q.OrderType.Value) : null),
                ShiftId = ((q.ShiftId != 0) ? ((int?)q.ShiftId) : null)
            };
        }

        private async Task<IEnumerable<TransactionInOverallReport>> GetTransactions(ReportScope scope)
        {
            // Both type lists are merged so one query fetches income and outcome transactions
            // together.
            PaymentTransactionType[] transactionsType = AccountTransaction.IncomeTransactionsOverallReport.Concat(AccountTransaction.OutcomeTransactionsOverallReport).ToArray();
            // Only active (accepted) transactions count toward totals.
            IQueryable<AccountTransaction> source = _dbContext.AccountTransactions
                .Where(t => t.State == TransactionState.Active)
                .Where(t => transactionsType.Contains(t.TransactionType));
            if (scope.ByShift)
            {
                if (!scope.ShiftId.HasValue)
                {
                    return Enumerable.Empty<TransactionInOverallReport>();
                }

                // The id is copied into a local so the query expression captures a plain int.
                int sid = scope.ShiftId.GetValueOrDefault();
                source = source.Where(t => t.WorkerShiftId == sid);
            }
            else
            {
                source = source
                    .Where(t => t.TransactionDate >= scope.From && t.TransactionDate <= scope.To)
                    .WhereIf(scope.ShiftId != null, t => t.WorkerShiftId == scope.ShiftId);
            }

            // The projection runs in the database; all grouping below happens in memory on the
            // fetched rows.
            var rows = await source.Select(t => new
            {
                CategoryItemId = t.PaymentTransactionCategoryItemId,
                CategoryItemName = t.PaymentTransactionCategoryItem.Title,
                CategoryId = t.PaymentTransactionCategoryItem.PaymentTransactionCategoryId,
                CategoryName = t.PaymentTransactionCategoryItem.PaymentTransactionCategory.Title,
                Amount = t.Amount,
                TransactionType = t.TransactionType
            }).ToListAsync();

            // Grouping by category and transaction type means one category gives a separate entry
            // for each type. Example: rows for category 5 of one type with amounts 10 and 20 (item
            // 1) and 5 (item 2) give TotalAmount 35, with items 1 at 30 and 2 at 5.
            return (from g in rows.GroupBy(t => new { t.CategoryId, t.TransactionType })
                    select new TransactionInOverallReport
                    {
                        // The name comes from the group's first row. Items stay a deferred query
                        // over the in-memory group, so they are summed each time they are
                        // enumerated.
                        CategoryName = g.First().CategoryName,
                        CateogorId = g.Key.CategoryId,
                        IsIncome = AccountTransaction.IncomeTransactionsOverallReport.Contains(g.Key.TransactionType),
                        TotalAmount = g.Sum(x => x.Amount),
                        Items = g.GroupBy(x => x.CategoryItemId).Select(gg => new TransactionCategoryItemInOverallReport
                        {
                            CateogorItemId = gg.Key,
                            CategoryItemName = gg.First().CategoryItemName,
                            Amount = gg.Sum(xx => xx.Amount)
                        })
                    });
        }
    }
}
