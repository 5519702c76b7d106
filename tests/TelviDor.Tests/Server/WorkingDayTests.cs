/*
 * Seeds one closed day shift directly in the database, then checks two of the server's views of it
 * against hand-worked sums. DayShift builds the data once and caches it in a static field, behind
 * a lock. Both tests read that same day. The shift overall is looked up by the shift's Id, and the
 * shift report by the day's date range.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using TelviDor.Tests.Application;
using TelviDor.WebApi.Controllers;
using Xunit;

namespace TelviDor.Tests.Server
{
    // One user's working day run through the 009 client: the day shift's overall and the shift report,
    // through the controllers as the server builds them.
    [Collection("server")]
    public class WorkingDayTests(ServerFixture fixture)
    {
        private IServiceProvider Services => fixture.Services;

        /// <summary>
        /// From and To bound the calendar day for the date-range report; ShiftId selects the same
        /// shift for the overall.
        /// </summary>
        private sealed record Day(DateTime From, DateTime To, int ShiftId);

        /// <summary>
        /// Static because xUnit creates a new instance for each test, so the seeded day is shared
        /// by both tests; Lock keeps two first calls from seeding it twice.
        /// </summary>
        private static Day _day;
        private static readonly SemaphoreSlim Lock = new(1, 1);

        // A closed day shift on a day of its own: 114000 paid 50000 cash + 64000 card; 45000 with
        // 15000 paid in cash and 30000 left as a debt, paid later in cash; 16000 in cash, returned;
        // 45000 canceled.
        private async Task<Day> DayShift()
        {
            await Lock.WaitAsync();
            try
            {
                if (_day != null) return _day;
                // The year is 1960 to 1984, the day 1 to 28 so it exists in every month, and the
                // time is noon; a random old day makes it unlikely that another shift falls in the
                // same range.
                var day = new DateTime(1960 + Random.Shared.Next(0, 25), Random.Shared.Next(1, 13), Random.Shared.Next(1, 29), 12, 0, 0);
                var (cash, card) = (await Services.MethodId(AppData.Cash), await Services.MethodId(AppData.Card));
                // The shift and the worker shift both open an hour before the noon orders and
                // close well after them, so every record dated at noon falls inside both.
                var shift = await Services.Add(new Shift { Created = day.AddHours(-1), Closed = day.AddHours(10), CreatedShiftWorkerId = 1, ClosedShiftWorkerId = 1 });
                var workerShift = await Services.Add(new WorkerShift { WorkerId = 1, Created = day.AddHours(-1), Closed = day.AddHours(9), IsMigrated = true });
                // Each order is take-away, created at noon and closed five minutes later, on this
                // shift and worker shift, with equal ItemTotal and Total; every (method, amount)
                // pair becomes an OrderPayment.
                Task<Order> Add(decimal total, bool canceled, params (int Method, decimal Amount)[] payments) => Services.Add(new Order
                {
                    OrderType = OrderType.TakeAway, Created = day, Closed = day.AddMinutes(5), ShiftId = shift.Id, WorkerShiftId = workerShift.Id, WorkerCreateId = 1,
                    OrderNumber = "W" + Random.Shared.Next(100000), ItemTotal = total, Total = total, IsCanceled = canceled,
                    OrderPayments = payments.Select(t => new OrderPayment { PaymentMethodId = t.Method, PaymentAmount = t.Amount }).ToList()
                });
                await Add(114000m, false, (cash, 50000m), (card, 64000m));
                var debtOrder = await Add(45000m, false, (cash, 15000m));
                var returned = await Add(16000m, false, (cash, 16000m));
                // The canceled order has no payments, so it counts only toward TotalCancel.
                await Add(45000m, true);
                var customer = await Services.Add(new Customer { FIO = "Day debtor", PhoneNumber = "998" + Random.Shared.Next(1000000, 9999999), Created = day });
                // The unpaid 30000 of the 45000 order becomes a debt already marked fully paid;
                // the next record pays it in cash on the same worker shift.
                var debt = await Services.Add(new OrderDebt { Amount = 30000m, Created = day, OrderId = debtOrder.Id, CustomerId = customer.Id, WorkerId = 1, FullyPaid = true });
                await Services.Add(new PayedOrderDebt { Amount = 30000m, Created = day, OrderDebtId = debt.Id, WorkerId = 1, PaymentMethodId = cash, WorkerShiftId = workerShift.Id });
                // The 16000 order is returned in full, accepted, and refunded in cash.
                await Services.Add(new OrderReturn
                {
                    OrderId = returned.Id, ReturnDate = day, Status = OrderReturnStatus.Accepted, CreatedById = 1, WorkerShiftId = workerShift.Id,
                    OrderReturnPayment = new OrderReturnPayment { Amount = 16000m, PaymentMethodId = cash }
                });
                // To is one tick before the next midnight, so the range covers the whole day and
                // none of the next.
                return _day = new Day(day.Date, day.Date.AddDays(1).AddTicks(-1), shift.Id);
            }
            finally { Lock.Release(); }
        }

        // The day shift's overall counts the orders' payments, paid debts, debts, returns and
        // canceled orders, as the X report of the same day does.
        [Fact]
        public async Task DayShiftOverall_CountsPaidDebtsDebtsReturnsAndCancels()
        {
            var d = await DayShift();

            var overall = (ShiftOverallResponse)((ObjectResult)await fixture.Call<ShiftController, IActionResult>(c => c.GenerateOverallGlobalShfit(d.ShiftId))).Value;

            // Cash 111000 = 50000 + 15000 + 16000 from orders plus the 30000 paid debt; card
            // 64000.
            Assert.Equal(new[] { (PaymentType.Cash, 111000m), (PaymentType.Card, 64000m) }, overall.PaymentsAmount.Select(t => (t.PaymentType, t.Amount)).OrderBy(t => t.PaymentType));
            // Three orders are not canceled; TotalRevenue 159000 = 114000 + 45000 + 16000, less
            // the 16000 returned.
            Assert.Equal((3, 30000m, 30000m, 16000m, 45000m, 159000m),
                (overall.TotalOrdersCount, overall.Debt, overall.PayedDebt, overall.TotalReturnedPrePayment, overall.TotalCancel, overall.TotalRevenue));
        }

        // report/shift counts a paid debt once: the order totals already hold it.
        [Fact]
        public async Task ShiftReport_CountsAPaidDebtOnceInTheTotal()
        {
            var d = await DayShift();

            var report = await fixture.Call<ReportController, PaginationObjectWithTotal<ReportShiftModel>>(c => c.GenerateShiftReport(d.From, d.To, 1, 10, false));

            var shift = Assert.Single(report.Items);
            // 175000 = 111000 cash + 64000 card; the 30000 paid debt sits in the cash, but the
            // 45000 order total already holds it, so the total does not add it again.
            Assert.Equal((175000m, 111000m, 64000m, 3), (shift.Total, shift.TotalCash, shift.TotalCard, shift.OrdersCount));
        }
    }
}
