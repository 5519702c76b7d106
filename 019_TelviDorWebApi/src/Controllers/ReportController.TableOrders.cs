/*
 * Builds a report of sale orders for tables, filtered by closing worker, creating worker, table,
 * hall, shift and closing date. The filters are combined into one query, a projection turns each
 * order into a report row, and several aggregate queries then run one after another over that same
 * filtered set. The result is one page of rows plus totals for the whole set.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Entities.Filters;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;
using Telvidor.Application.Extensions;
using Telvidor.Printing;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        [HttpGet, Route("GetTableReport")]
        public async Task<PaginationTableOrderObject<ReportTableOrderModel>> GetTableOrderReport(TableOrderReportFilter query)
        {
            {
                // The conditions passed to WhereIf treat a zero id as unset.
                var sql = _dbContext.Orders
                    .AsNoTracking()
                    .Where(x => x.OrderType == OrderType.SaleOrder)
                    .WhereIf(query.WorkerClosedId != 0, x => x.WorkerCloseId == query.WorkerClosedId)
                    .WhereIf(query.WorkerCreatedId != 0, x => x.WorkerCreateId == query.WorkerCreatedId)
                    .WhereIf(query.TableId != 0, x => x.TableModelId == query.TableId);
                sql = sql
                    .WhereIf(query.HallId != 0, x => x.TableModel.HallId == query.HallId);

                // ShiftId is a string, so any value that does not parse as an int, including null
                // or empty, leaves the shift unfiltered.
                if (int.TryParse(query.ShiftId, out var shiftId))
                {
                    sql = sql.Where(t => t.WorkerShiftId == shiftId);
                }

                // Both bounds are inclusive, and IgnoreDate drops the date range entirely.
                if (!query.IgnoreDate)
                    sql = sql.Where(x => x.Closed >= query.From && x.Closed <= query.To);

                // ServiceTotal takes only items marked for service percentage. For example, such
                // items totalling 200 with ServicePercentage 10 give 20. WorkerSalary counts only
                // items whose WorkerId equals the creator, each adding Total * WorkerPercent /
                // 100. For example, an item of 50 at 20 percent adds 10. Worker names come from a
                // lookup on Workers and are empty when the id is null.
                var Sql = sql.Select(x => new ReportTableOrderModel()
                {
                    Closed = x.Closed,
                    Created = x.Created,
                    IsCanceled = x.IsCanceled,
                    OrderId = x.Id,
                    ServiceTotal = x.OrderItems.Where(z => z.UseInServicePercentage).Sum(z => z.Total) * x.ServicePercentage / 100,
                    PayedTotal = x.Total,
                    WorkerClosedId = x.WorkerCloseId,
                    WorkerCreatedId = x.WorkerCreateId,
                    WorkerCreatedName = x.WorkerCreateId.HasValue ? _dbContext.Workers.FirstOrDefault(f => f.Id == x.WorkerCreateId.Value).Name : string.Empty,
                    WorkerClosedName = x.WorkerCloseId.HasValue ? _dbContext.Workers.FirstOrDefault(f => f.Id == x.WorkerCloseId.Value).Name : string.Empty,
                    WorkerSalary = x.OrderItems.Where(p => p.WorkerId == x.WorkerCreateId).Sum(oItem => oItem.Total * oItem.WorkerPercent / 100),
                    TableTitle = x.TableModel.Title,
                    HallId = x.TableModel.HallId,
                    HallTitle = x.TableModel.Hall.Title,
                    HasDebt = x.OrderDebt != null,
                    DebtTotal = x.OrderDebt != null ? x.OrderDebt.Amount : 0,
                    ExternalPaymentStatus = x.ExternalPaymentStatus
                });

                // Rows are ordered newest created first. With CurrentPage 3 and PageSize 20, 40
                // rows are skipped and 20 are taken. ItemsCount and TotalDebt count every filtered
                // order, including canceled ones. The money totals and NotCanceledOrdersCount
                // leave out canceled orders and those whose external payment is Waiting. Total is
                // the paid amount minus any debt.
                var result = new PaginationTableOrderObject<ReportTableOrderModel>
                {
                    Items = query.UsePagination ?
                    await Sql.OrderByDescending(x => x.Created)
                         .Skip((query.CurrentPage - 1) * query.PageSize).Take(query.PageSize).ToListAsync()
                    :
                    await Sql.OrderByDescending(x => x.Created).ToListAsync(),

                    ItemsCount = await sql.CountAsync(),
                    ServiceTotal = await Sql.Where(t => !t.IsCanceled && t.ExternalPaymentStatus != ExternalPaymentStatus.Waiting).SumAsync(t => t.ServiceTotal),
                    Total = await Sql.Where(t => !t.IsCanceled && t.ExternalPaymentStatus != ExternalPaymentStatus.Waiting).SumAsync(t => t.PayedTotal - t.DebtTotal),
                    WorkerSalary = await Sql.Where(t => !t.IsCanceled && t.ExternalPaymentStatus != ExternalPaymentStatus.Waiting).SumAsync(x => x.WorkerSalary),
                    TotalDebt = await sql.Where(x => x.OrderDebt != null).SumAsync(x => x.OrderDebt.Amount),
                    AnyWaitingStatus = await Sql.AnyAsync(t => t.ExternalPaymentStatus == ExternalPaymentStatus.Waiting),
                    NotCanceledOrdersCount = await Sql.Where(t => !t.IsCanceled && t.ExternalPaymentStatus != ExternalPaymentStatus.Waiting).CountAsync()
                };

                return result;
            }
        }
    }
}
