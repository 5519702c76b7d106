using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    /// <summary>
    /// The waiters' bonus rule (one seeded row with an item per order type) and a waiter's progress
    /// towards it in the active shift, counted as the shift's closing does.
    /// </summary>
    public class WorkerPercentageController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IShiftQueryService _shiftQueryService;

        public WorkerPercentageController(TelviDorDbContext dbContext, IShiftQueryService shiftQueryService)
        {
            _dbContext = dbContext;
            _shiftQueryService = shiftQueryService;
        }

        [HttpGet("setting")]
        public Task<WorkerPercentSetting> GetSetting()
        {
            return _dbContext.WorkerPercentSettings.AsNoTracking().Include(x => x.WorkerPercentSettingItems).FirstOrDefaultAsync();
        }

        [HttpPut("setting")]
        public async Task<IActionResult> UpdateSetting([FromBody] WorkerPercentSetting dto)
        {
            var setting = await _dbContext.WorkerPercentSettings.Include(x => x.WorkerPercentSettingItems).FirstOrDefaultAsync();

            setting.MinimumOrdersCount = dto.MinimumOrdersCount;
            setting.OrderValue = dto.OrderValue;
            setting.PercentageOrders = dto.PercentageOrders;
            setting.MinimumOrderValue = dto.MinimumOrderValue;
            setting.Premium = dto.Premium;
            setting.IsActive = dto.IsActive;

            // Items are matched by order type; the seeded set of order types stays as it is.
            foreach (var item in setting.WorkerPercentSettingItems)
            {
                var sent = dto.WorkerPercentSettingItems?.FirstOrDefault(x => x.OrderType == item.OrderType);
                if (sent != null)
                {
                    item.IncreasedPercentage = sent.IncreasedPercentage;
                }
            }

            await _dbContext.SaveChangesAsync();
            return Ok(Result.Success);
        }

        [HttpGet("progress/{workerId}")]
        public async Task<IActionResult> GetProgress(int workerId)
        {
            var shift = await _shiftQueryService.GetAppropriateShift(workerId);
            if (!shift.IsSuccess)
            {
                return BadRequest(Result<WorkerOrderProgress>.CreateFail(shift.ErrorCode));
            }

            var setting = await GetSetting();

            // The same orders as the shift's closing counts: not canceled and above the minimum
            // value; here only the waiter's own.
            var orders = _dbContext.Orders
                .Where(x => x.WorkerShiftId == shift.Value.Id && x.WaiterId == workerId)
                .Where(x => !x.IsCanceled)
                .Where(x => x.Total > setting.MinimumOrderValue);

            var ordersCount = await orders.CountAsync();
            var valuableOrdersCount = await orders.Where(x => x.Total >= setting.OrderValue).CountAsync();

            return Ok(Result<WorkerOrderProgress>.CreateSuccess(new WorkerOrderProgress
            {
                Setting = setting,
                TotalOrdersCount = ordersCount,
                MoreThanMaxOrdersCount = valuableOrdersCount,
                CurrentProgress = ordersCount == 0 ? 0 : valuableOrdersCount * 100d / ordersCount
            }));
        }
    }
}
