using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Services;
using Telvidor.Data.Schedule;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Extensions
{
    public static partial class DbContextExtensions
    {
        public static async Task<(decimal creator, decimal closer, decimal waiter)> GetWorkersBonus(
            this TelviDorDbContext dbContext,
            OrderType orderType,
            int? waiterId,
            int? workerCreatedId,
            int? workerClosedId,
            string customerPhoneNumber)
        {
            // The same id can be added more than once when one worker holds several roles;
            // Contains in the query still returns that worker once.
            var workersId = new List<int>();

            // Ids of zero or below are left out of the lookup, so their roles fall through to a
            // zero bonus.
            if (waiterId.HasValue && waiterId.Value > 0)
                workersId.Add(waiterId.Value);
            if (workerCreatedId.HasValue && workerCreatedId.Value > 0)
                workersId.Add(workerCreatedId.Value);
            if (workerClosedId.HasValue && workerClosedId.Value > 0)
                workersId.Add(workerClosedId.Value);

            var workerBonusesDictionary = await dbContext.Workers
                .Where(f => workersId.Contains(f.Id))
                .ToDictionaryAsync(f => f.Id, f => f.Percent);

            // The Delivery flag is cleared so that a delivery order matches the percent settings
            // row of its base order type.
            orderType = orderType & ~OrderType.Delivery;

            var percents = await dbContext.OrderTypePercents
                .FirstOrDefaultAsync(t => (int)t.OrderType == (int)orderType && t.IsActive);

            if (percents != null)
            {
                if (!string.IsNullOrWhiteSpace(customerPhoneNumber))
                {
                    var percentWithPhoneNumber = percents.PercentWithPhoneNumber;
                }
                else
                {
                    var percentWithoutPhoneNumber = percents.PercentWithoutPhoneNumber;
                }
            }

            // A role with no id, or an id with no matching worker, gets a bonus of zero rather
            // than failing.
            var waiterBonus = waiterId.HasValue && workerBonusesDictionary.TryGetValue(waiterId.Value, out var bonus) ? bonus : 0;
            var workerCreatorBonus = workerCreatedId.HasValue && workerBonusesDictionary.TryGetValue(workerCreatedId.Value, out var bonus1) ? bonus1 : 0;
            var workerCloserBonus = workerClosedId.HasValue && workerBonusesDictionary.TryGetValue(workerClosedId.Value, out var bonus2) ? bonus2 : 0;

            // Tuple order is creator, closer, waiter, which is not the order the ids are taken in;
            // callers must unpack by position accordingly.
            return (workerCreatorBonus, workerCloserBonus, waiterBonus);
        }

        public static async Task<IRateSchedule> GetRateSchedule(this TelviDorDbContext dbContext, int serviceId)
        {
            // Only the first schedule for the service is returned, with no ordering; null is
            // returned when the service has none.
            var customRateSchedule = await dbContext.RateSchedules
                .Where(f => f.ServiceId == serviceId)
                .Select(f => new CustomRateSchedule(
                    f.Id,
                    f.TimingStep,
                    f.MinimumDuration,
                    f.RateScheduleIntervals.Select(item => new CustomRateScheduleItem
                    (
                        item.Day,
                        item.Start,
                        item.End,
                        item.RateScheduleId,
                        item.TariffId,
                        item.Tariff.Price,
                        ""
                    ))))
                .FirstOrDefaultAsync();

            return customRateSchedule;
        }

#if false // another version (shift entity overload of another program); nothing calls it
        public static async Task<ShiftPaymentRoot> GetShiftPaymentRootAsync(
           this TelviDorDbContext dbContext,
           string typeName)
        {
            // LastAsync throws when there are no shifts, so this needs at least one shift to
            // exist.
            var shiftEntity = await dbContext
                .Shifts
                .OrderBy(t => t.Id)
                .LastAsync();

            return await dbContext.GetShiftPaymentRootAsync(shiftEntity, typeName);
        }
#endif
    }
}
