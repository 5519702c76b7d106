using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Enums;
using TelviDor.Shared.Models;
using TelviDor.VCR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
#if false // no ReportDTO type in this version
using ReportDTO = TelviDor.Shared.Models.ReportDTO;
#endif
using OrderFilterDTO = TelviDor.Shared.Models.OrderFilterDTO;
using ReportOrderType = TelviDor.Shared.Models.ReportOrderType;
using ReportIngredientDetailModel = TelviDor.Shared.Models.ReportIngredientDetailModel;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// Case-insensitive substring match through PostgreSQL ILIKE, so "12" finds "A-120" and
        /// "a12". currentPage is 1-based: page 3 with pageSize 20 skips 40 rows and takes the next
        /// 20.
        /// </summary>
        [NonAction]
        public async Task<PaginationObject<OrderFilterDTO>> FilterOrderByNumber(string orderNumber, int currentPage, int pageSize)
        {
            var ordersDto = _dbContext.Orders
                .Where(x => EF.Functions.ILike(x.OrderNumber, $"%{orderNumber}%"))
                .Select
                (
                    x => new OrderFilterDTO()
                    {
                        Closed = x.Closed,
                        Created = x.Created,
                        IsCallCenter = x.ExternalOrder == ExternalOrderType.CallCenter,
                        OrderNumber = x.OrderNumber,
                        OrderType = x.OrderType,
                        Total = x.Total,
                        TableTitle = x.TableModel.Title,
                        Canceled = x.IsCanceled,
                        OrderId = x.Id,
                        ExternalPaymentStatus = x.ExternalPaymentStatus
                    }
                );

            var data = await ordersDto
                .OrderByDescending(x => x.Created)
                .Skip((currentPage - 1) * pageSize)
                .Take(pageSize)
                .AsNoTracking()
                .ToListAsync();

            var result = new PaginationObject<OrderFilterDTO>();
            // Counted on the unpaged query, so ItemsCount is the total number of matches across
            // all pages, not the size of this page.
            result.ItemsCount = await ordersDto.CountAsync();
            result.Items = data;

            return result;
        }

#if false // other version (bill amounts, DiscountsDto, PrePayment.IsActive/IsPaid, Order.InvoiceId); nothing calls these
        [NonAction]
        public async Task<IEnumerable<ReportOrderType>> GetOrderTypesReport(DateTime @from, DateTime to)
        {
            // Dates are compared by calendar day, so both from and to are whole days and are
            // included. Only paid, active cash pre-payments on invoiced orders count. Orders with
            // an external payment status or an external order flag are left out, and null counts
            // the same as None.
            var paymentsQuery = _dbContext.PrePayments
                .Where(x => x.Created.Date >= @from.Date && x.Created.Date <= to.Date)
                .Where(x => x.IsActive && x.IsPaid == true)
                .Where(x => x.Order.InvoiceId != null)
                .Where(x => x.Order.ExternalPaymentStatus == PaymentStatus.None || x.Order.ExternalPaymentStatus == null)
                .Where(x => x.Order.ExternalOrder == ExternalOrderStatus.None || x.Order.ExternalOrder == null)
                .Where(x => x.PaymentMethod == PaymentMethod.Cash)
                .Select(x => new
                {
                    OrderId = x.OrderId,
                    Amount = x.Amount,
                    OrderType = x.Order.OrderType,
                    PaymentMethod = x.PaymentMethod 
                });
            
            var payments = await paymentsQuery.ToListAsync();

            // One row per order. BillAmount is the sum of that order's matching payments.
            var orders = payments
                .Select(x => x.OrderId)
                .Distinct()
                .Select(x => new
                {
                    OrderId = x,
                    BillAmount = payments.Where(p => p.OrderId == x).Sum(p => p.Amount),
                    OrderType = payments.FirstOrDefault(p => p.OrderId == x).OrderType,
                    CashPaymentsAmount = payments.Where(p => p.OrderId == x && p.PaymentMethod == PaymentMethod.Cash).Sum(p => p.Amount)
                });

            // Runs in memory over the materialized payments and sums BillAmount per order type.
            var result = orders.ToArray()
                .GroupBy(x => x.OrderType)
                .Select(x => new ReportOrderType
                {
                    OrderType = x.Key,
                    Sum = x.Sum(d => d.BillAmount)
                });

            return result;
        }

        [NonAction]
        public async Task<DiscountsDto> GetDiscounts(DateTime @from, DateTime to)
        {
            // The projection is materialized before the certificate filter, so that filter runs in
            // memory.
            var paymentsQuery = _dbContext.PrePayments
                .Where(x => x.Created.Date >= @from.Date && x.Created.Date <= to.Date)
                .Where(x => x.IsActive && x.IsPaid == true)
                .Where(x => x.Order.InvoiceId != null)
                .Where(x => x.PaymentMethod == PaymentMethod.Cash)
                .Select(x => new
                {
                    OrderId = x.OrderId,
                    TotalCut = (decimal?)x.Order.TotalCut ?? 0m,
                    OrderStoreSaleId = x.Order.StoreSaleId,
                    Amount = x.Amount + x.Order.TotalCut ?? 0,
                    OrderType = x.Order.OrderType,
                    PercentageAmount = (decimal?)x.Order.Cuts.Where(c => c.Type == 2).Sum(c => (decimal?)c.Amount) ?? 0m,
                    PaymentMethod = x.PaymentMethod
                }).ToList()
                .Where(x => string.IsNullOrEmpty(x.OrderStoreSaleId) || !(from w in x.OrderStoreSaleId.Split(";") select Guid.Parse(w)).Any(id => _dbContext.StoreSales.Where(x => (x.StoreSaleType == StoreSaleType.Certificate || x.StoreSaleType == StoreSaleType.PercentCertificate) && id == x.Id).Select(x => x.Id).Any()))
                .ToList();
            
            var payments = paymentsQuery.ToList();

            var orders = payments
                .Select(x => x.OrderId)
                .Distinct()
                .Select(x => new
                {
                    OrderId = x,
                    PercentageAmount = payments.FirstOrDefault(p => p.OrderId == x).PercentageAmount,
                    OrderType = payments.FirstOrDefault(p => p.OrderId == x).OrderType
                });

            var result = orders
                .ToArray()
                .Select(x => new OutputReportOrderType
                {
                    OrderType = x.OrderType,
                    Amount = x.PercentageAmount
                });

            // Sums TotalCut over distinct orders, so the total is taken once per order kept.
            var totalDiscatAmount = payments.GroupBy(s => s.OrderId).Select(g => g.First().TotalCut).Sum();

            return new DiscountsDto() { OutputReportOrderType = result, TotalDiscount = totalDiscatAmount };
        }

        [NonAction]
        public async Task<List<ReportIngredientDetailModel>> GetIngredientsDetailReport(DateTime openTime, DateTime closeTime)
        {
            return await GetIngredientsDetailReportQuery(openTime, closeTime).ToListAsync();
        }

        [NonAction]
        public async Task<PaginationObject<ReportIngredientDetailModel>> GetIngredientsDetailReportPaging(DateTime openTime, DateTime closeTime, int currentPage, int pageSize)
        {
            var q = GetIngredientsDetailReportQuery(openTime, closeTime);
            var data = await q.Skip((currentPage - 1) * pageSize).Take(pageSize).ToListAsync();
            var result = new PaginationObject<ReportIngredientDetailModel>();

            result.ItemsCount = await q.CountAsync();
            result.Items = data;

            return result;
        }

        /// <summary>
        /// Returns an unexecuted query so the paging and the count can be composed onto it in SQL.
        /// </summary>
        private IQueryable<ReportIngredientDetailModel> GetIngredientsDetailReportQuery(DateTime openTime, DateTime closeTime)
        {
            // Gram ingredients total SimpleAmount, and every other unit totals Amount. Only
            // finished, non-canceled orders count. openTime and closeTime are exclusive, so an
            // order created exactly at either bound is left out.
            var q = _dbContext.Ingredients
                .Select(x => new ReportIngredientDetailModel()
                {
                    IngredientName = x.Name,
                    Amount = x.MeasureUnitType != MeasureUnitType.Gram
                        ? _dbContext.OrderDetails.Where(od => od.Ingredient.Id == x.Id && od.Order.IsFinished
                        && !od.Order.IsCanceled && od.Order.Created > openTime && od.Order.Created < closeTime)
                            .Select(z => z.Amount).Sum()
                        : _dbContext.OrderDetails.Where(od => od.Ingredient.Id == x.Id && od.Order.IsFinished
                        && !od.Order.IsCanceled && od.Order.Created > openTime && od.Order.Created < closeTime)
                            .Select(z => z.SimpleAmount).Sum(),
                    MeasureUnit = x.MeasureUnitType.ToString()
                })
                .OrderBy(x => x.IngredientName)
                .AsNoTracking();
            return q;
        }
#endif
    }
}
