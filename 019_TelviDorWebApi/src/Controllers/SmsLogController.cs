/*
 * Serves read-only views of sent SMS logs. One endpoint lists every log for an order, newest
 * first. The other filters logs to a range of calendar days and returns one page of entries. It
 * also returns the total count and the success and failure counts for the whole range, not just
 * the page. The filtered logsQuery is reused for the page, the grouping and the count, so each one
 * runs as its own database query.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using TelviDor.Domain.Enumerations;
using TelviDor.Domain.Entities.DTO;

namespace TelviDor.WebApi.Controllers
{
    public class SmsLogController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        public SmsLogController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet("order/{orderId}")]
        public async Task<IEnumerable<SmsOrderLogDto>> GetLogsByOrderId(int orderId)
        {
            // Reading t.Worker.Name inside the projection lets EF translate it into a join instead
            // of loading Worker entities.
            var logs = await _dbContext.SmsLogs.Where(t => t.OrderId == orderId).OrderByDescending(t => t.SendedAt).Select(t => new SmsOrderLogDto()
            {
                Content = t.Body,
                SendedAt = t.SendedAt,
                Success = t.Success,
                WorkerId = t.WorkerId,
                WorkerName = t.Worker.Name,
                PhoneNumber = t.PhoneNumber
            }).ToListAsync();

            return logs;
        }

        [HttpGet]
        public async Task<PaginationObjectSmsLog<SendedSmsLogDto>> GetSmsLogs(DateTime from, DateTime to, int currentPage, int pageSize)
        {
            // Time parts are dropped and both bounds are inclusive, so from at 15:00 and to at
            // 09:00 on the same day still return every log of that whole day.
            var fromDate = from.Date;
            var toDate = to.Date;
            var logsQuery = _dbContext.SmsLogs.Where(x => x.SendedAt.Date >= fromDate && x.SendedAt.Date <= toDate);

            var query = logsQuery.Select(x => new SendedSmsLogDto()
            {
                SendedAt = x.SendedAt,
                ErrorMessage = x.ErrorMessage,
                Id = x.Id,
                HasOrder = x.OrderId.HasValue,
                Order = x.OrderId.HasValue ? new SendedSmsLogOrderDto()
                {
                    OrderId = x.Order.Id,
                    CreatedAt = x.Order.Created,
                    OrderNumber = x.Order.OrderNumber,
                    WorkerShiftId = x.Order.WorkerShiftId
                } : null,
                Success = x.Success,
                TransactionId = x.TransactionId,
                WorkerId = x.WorkerId,
                WorkerName = x.Worker.Name,
                Content = x.Body,
                PhoneNumber = x.PhoneNumber
            });

            // Grouping on Success yields at most two rows; if one group is absent, the filtered
            // Sum below gives 0 for it.
            var successGroup = await logsQuery.GroupBy(t => t.Success).Select(t => new
            {
                Success = t.Key,
                Count = t.Count()
            }).ToListAsync();

            // Pages are 1-based: with currentPage 3 and pageSize 20 it skips 40 rows and takes the
            // next 20.
            query = query.OrderByDescending(t => t.SendedAt).Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking();

            var logs = await query.ToListAsync();

            var result = new PaginationObjectSmsLog<SendedSmsLogDto>();
            // ItemsCount covers the whole filtered range, not just the returned page.
            result.ItemsCount = await logsQuery.CountAsync();
            result.Items = logs;
            result.TotalFailedCount = successGroup.Where(t => !t.Success).Sum(t => t.Count);
            result.TotalSuccessSuccess = successGroup.Where(t => t.Success).Sum(t => t.Count);

            return result;
        }

    }
}
