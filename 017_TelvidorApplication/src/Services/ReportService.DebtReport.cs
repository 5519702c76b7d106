/*
 * Builds a per-customer debt report from order debts. Optional phone, name and unpaid-only filters
 * narrow the debts in the database, and each debt is reduced to its amount, paid sum, latest
 * payment time and due date. Those rows are grouped by customer into DebtDto records, then a
 * due-date filter is applied to the grouped query. The result is loaded into memory, totals are
 * computed over every matching customer, and only the requested page is returned along with those
 * totals.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Enumerations;
using Telvidor.Application.Contract.Model;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Extensions;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public partial class ReportService : IReportService
    {
        public async Task<PaginationDebtObject<DebtDto>> GenerateDebtReport(ReportDebtQuery reportDebtQuery)
        {
            // ILike wraps the search text in % wildcards, so "555" matches any number containing
            // it, case-insensitively. A debt with no payments gets 0 paid and DateTime.MinValue as
            // last payment. Fully paid debts get a null DueDate, so the group's Min ignores them:
            // a customer's DueDate is the earliest unpaid due date, or null when all are paid.
            var debtsQuery = _dbContext.OrderDebts
                .AsQueryable()
                .WhereIf(!string.IsNullOrWhiteSpace(reportDebtQuery.Phone),
                    t => EF.Functions.ILike(t.Customer.PhoneNumber, string.Format(@"%{0}%", reportDebtQuery.Phone)))
                .WhereIf(!string.IsNullOrWhiteSpace(reportDebtQuery.Name),
                    t => EF.Functions.ILike(t.Customer.FIO, string.Format(@"%{0}%", reportDebtQuery.Name)))
                .WhereIf(reportDebtQuery.OnlyDebt, t => !t.FullyPaid)
                .Select(f => new
                {
                    f.CustomerId,
                    FIO = f.Customer.FIO,
                    PhoneNumber = f.Customer.PhoneNumber,
                    Amount = f.Amount,
                    PayedAmount = f.PayedOrderDebts.Any() ? f.PayedOrderDebts.Sum(p => p.Amount) : 0,
                    LastPaymentDate = f.PayedOrderDebts.Any()
                        ? f.PayedOrderDebts.Max(p => p.Created)
                        : DateTime.MinValue,
                    LastDebtAssignedAt = f.Created,
                    DueDate = f.FullyPaid ? null : f.DueDate
                })
                .GroupBy(f => new {f.PhoneNumber, f.FIO, f.CustomerId})
                .Select(f => new DebtDto()
                {
                    CustomerName = f.Key.FIO,
                    CustomerPhoneNubmer = f.Key.PhoneNumber,
                    DebtAmount = f.Sum(d => d.Amount),
                    PayedDebtAmount = f.Sum(d => d.PayedAmount),
                    LastPaymentDate = f.Max(d => d.LastPaymentDate),
                    LastDebtAssignedAt = f.Max(d => d.LastDebtAssignedAt),
                    CustomerId = f.Key.CustomerId,
                    DueDate = f.Min(d => d.DueDate)
                });
            // Filters compare dates only. For example, if today is the 10th, DueAfter72Hours keeps
            // due dates from the 11th through the 13th.
            var today = DateTime.Now.Date;

            debtsQuery = reportDebtQuery.DueFilter switch
            {
                DueFilterType.Due => debtsQuery.Where(t => t.DueDate.HasValue && t.DueDate.Value.Date < today),
                DueFilterType.DueToday => debtsQuery.Where(t => t.DueDate.HasValue && t.DueDate.Value.Date == today),
                DueFilterType.DueAfter72Hours => debtsQuery.Where(t =>
                    t.DueDate.HasValue && t.DueDate.Value.Date > today && t.DueDate.Value.Date <= today.AddDays(3)),
                DueFilterType.DueAfter7Days => debtsQuery.Where(t =>
                    t.DueDate.HasValue && t.DueDate.Value.Date > today && t.DueDate.Value.Date <= today.AddDays(7)),
                _ => debtsQuery
            };
            // Totals are taken from the whole filtered list before paging, so they cover every
            // matching customer, not just the returned page.
            var debts = await debtsQuery.ToListAsync();
            var totalDebt = debts.Sum(t => t.DebtAmount);
            var totalPayedDebt = debts.Sum(t => t.PayedDebtAmount);
            var totalCustomers = debts.Count;

            // A customer counts as overdue when their earliest unpaid due date is before today,
            // and their full DebtAmount is added.
            var totalOverdueDebt = debts.Where(t => t.DueDate.HasValue && t.DueDate.Value.Date < today)
                .Sum(t => t.DebtAmount);
            var totalOverdueCustomersCount = debts.Count(t => t.DueDate.HasValue && t.DueDate.Value.Date < today);

            // Ascending last payment date puts customers who never paid (MinValue) first. Pages
            // are 1-based: page 2 with size 20 skips 20 customers.
            var items = debts.OrderBy(t => t.LastPaymentDate).ThenBy(t => t.CustomerName)
                .Skip((reportDebtQuery.CurrentPage - 1) * reportDebtQuery.PageSize)
                .Take(reportDebtQuery.PageSize)
                .ToList();

            return new PaginationDebtObject<DebtDto>()
            {
                Items = items,
                ItemsCount = totalCustomers,
                TotalDebt = totalDebt,
                TotalPayedDebt = totalPayedDebt,
                TotalCustomersCount = totalCustomers,
                TotalOverdueDebt = totalOverdueDebt,
                TotalOverdueCustomersCount = totalOverdueCustomersCount
            };
        }
    }
}
