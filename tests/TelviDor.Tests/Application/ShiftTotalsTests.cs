/*
 * Checks the shift report. Two orders, each completed at once in a new worker's own shift, are
 * summed by GetWorkerShiftDetail into the order count, service percent, delivery, payments per
 * method and the shift total.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Tests.Server;
using Xunit;

namespace TelviDor.Tests.Application
{
    /// <summary>Shift totals as IShiftQueryService.GetWorkerShiftDetail sums them (report/shift/{id}).</summary>
    [Collection("server")]
    public class ShiftTotalsTests
    {
        private readonly IServiceProvider _services;
        public ShiftTotalsTests(ServerFixture fixture) => _services = fixture.Services;

        // Orders completed at once land in the open shift; cash is listed net of change, service
        // percent and included delivery are summed, and the shift total takes the change off.
        [Fact]
        public async Task WorkerShiftDetail_SumsPaymentsNetOfChange_ServicePercent_Delivery()
        {
            // A new worker with a shift of their own keeps orders from other tests out of these
            // totals.
            var (workerId, shiftId) = await _services.OpenShiftOfNewWorker();
            var cash = await _services.MethodId(AppData.Cash);
            var card = await _services.MethodId(AppData.Card);
            var soup = await _services.AddProduct(100m);
            var salad = await _services.AddProduct(50m);
            // Soup at 100 plus 10% service is 110; of the 120 paid in cash, 10 is change, so the
            // cash listed is 110.
            await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway, InstantlyCompleteOrder = true, ServicePercentage = 10, Change = 10,
                OrderItems = new[] { AppData.Item(soup, 1) }, OrderPayments = new[] { AppData.Pay(cash, 120m) }
            });
            // Salad at 50 without service percent, plus included delivery of 30, makes 80, paid by
            // card.
            await _services.CreateOrder(new CreateOrderDto
            {
                WorkerId = workerId, OrderType = OrderType.TakeAway, InstantlyCompleteOrder = true, DeliverPrice = 30, DeliveryPriceIncluded = true,
                OrderItems = new[] { AppData.Item(salad, 1, servicePercent: false) }, OrderPayments = new[] { AppData.Pay(card, 80m) }
            });

            var detail = (await _services.Use<IShiftQueryService, WorkerShiftTransactionDto>(s => s.GetWorkerShiftDetail(shiftId))).WorkerShiftDto;

            Assert.Equal((2, 10m, 30m), (detail.TotalOrdersCount, detail.ServicePercentage, detail.DeliveryPrice));
            Assert.Equal(110m, detail.PaymentsAmount.Single(t => t.PaymentMethodId == cash).Amount);
            Assert.Equal(80m, detail.PaymentsAmount.Single(t => t.PaymentMethodId == card).Amount);
            // Cash of 110 plus card of 80 is 190. The shift's incomes and outcomes are taken from
            // the detail itself, so the check holds whatever they are.
            Assert.Equal(190m + detail.TotalIncomes - detail.TotalOutcomes, detail.Total);
        }
    }
}
