/*
 * Builds a courier and worker report from round-trip records of "CollectOrder" commands joined to
 * their orders, together with cost totals and averages over matching orders. The endpoint composes
 * three LINQ queries: report rows, orders tied to a courier, and orders created by a worker. All
 * three are narrowed by the same order criteria. Report rows are loaded first, and each row's
 * stored request JSON is then parsed to derive a post cost. Sums, averages and a row count come
 * from the same queries and are returned in one pagination object.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public partial class ReportController : BaseController
    {
        /// <summary>
        /// An id of zero means no filter on that side. The from and to bounds apply to the order
        /// change date inclusively, and only to report rows.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<PaginationCourierObject<ReportCourierModel>>> Courier(
            int courierId,
            int workerId,
            DateTime from,
            DateTime to,
            int skip = 0,
            int currentPage = 1,
            int pageSize = 20
        )
        {
            IQueryable<Order> courierOrders;
            IQueryable<Order> workerOrders;

            var reports = Context.RoundTripReports
                .Where(x => x.CommandName == "CollectOrder");

            // With both ids set, a report row qualifies if it matches either the courier or the
            // worker, while each order set is filtered by its own id.
            if (courierId != 0 && workerId != 0)
            {
                reports = reports.Where(x => x.CourierId == courierId || x.OwnerId == workerId);

                courierOrders = Context.Orders
                    .Where(x => x.Courier.Id == courierId);

                workerOrders = Context.Orders
                    .Where(x => x.CreatedByUserId == workerId);
            }
            else if (courierId != 0)
            {
                reports = reports.Where(x => x.CourierId == courierId);

                courierOrders = Context.Orders
                    .Where(x => x.Courier.Id == courierId);

                // The worker side stays unfiltered here, so its totals cover every order that
                // passes the shared criteria below.
                workerOrders = Context.Orders;
            }
            else if (workerId != 0)
            {
                reports = reports.Where(x => x.OwnerId == workerId);

                workerOrders = Context.Orders
                   .Where(x => x.CreatedByUserId == workerId);

                courierOrders = Context.Orders;
            }
            else
            {
                // With no ids, both order sets start from all orders and report rows are limited
                // only by the shared criteria.
                courierOrders = Context.Orders;
                workerOrders = Context.Orders;
            }

            // The same three criteria apply to all three queries: positive delivery cost, a
            // delivery type other than TelviDor and Standart, and a status of Completed or
            // Canceled.
            courierOrders = courierOrders.Where(x => x.DeliveryCost > 0)
                    .Where(x => x.DeliveryType != Shared.Enumerators.DeliveryType.TelviDor && x.DeliveryType != Shared.Enumerators.DeliveryType.Standart)
                    .Where(x => x.Status == Shared.Enumerators.OrderStatus.Completed || x.Status == Shared.Enumerators.OrderStatus.Canceled);
            workerOrders = workerOrders.Where(x => x.DeliveryCost > 0)
                    .Where(x => x.DeliveryType != Shared.Enumerators.DeliveryType.TelviDor && x.DeliveryType != Shared.Enumerators.DeliveryType.Standart)
                .Where(x => x.Status == Shared.Enumerators.OrderStatus.Completed || x.Status == Shared.Enumerators.OrderStatus.Canceled);

            // Report rows also need a request message containing the literal fragment of a
            // successful completed-status command, and an order change date between from and to.
            reports = reports
                        .Where(x => x.Order.DeliveryCost > 0)
                    .Where(x => x.Order.DeliveryType != Shared.Enumerators.DeliveryType.TelviDor && x.Order.DeliveryType != Shared.Enumerators.DeliveryType.Standart)
                        .Where(x => x.Order.Status == Shared.Enumerators.OrderStatus.Completed
                                      || x.Order.Status == Shared.Enumerators.OrderStatus.Canceled)
                        .Include(x => x.Order)
                        .Where(x => x.RequestMessage.Contains(@"""Completed"":{""$type"":""Telvidor.Application.Contract.Commands.OrderStatusChange.CompletedCommand"",""Success"":true,"))
                        .Where(x => x.Order.ChangeDate >= from && x.Order.ChangeDate <= to);

            // Loads the report rows, turning a null courier name into an empty string.
            var itemsList = await reports.Select(x => new ReportCourierModel
            {
                Address = x.Order.Address,
                Address2 = x.Order.Address2,
                AddressInfo = x.Order.AddressInfo,
                Company = x.Order.Company,
                CompletedDate = x.Order.ChangeDate,
                CourierId = x.CourierId,
                CourierName = x.CourierName ?? "",
                DeliveryCost = x.Order.DeliveryCost,
                Flat = x.Order.Flat,
                House = x.Order.House,
                Number = x.Order.Number,
                Receiver = x.Order.Receiver,
                RequestMessage = x.RequestMessage,
                ResponceMessage = x.ResponseMessage,
                Street = x.Order.Street
            }).ToListAsync();

            // Costs are pulled as doubles so the averages below can use Average on an in-memory
            // list.
            var courierOrdersList = await courierOrders
                .Select(x => (double)x.CourierCost).ToListAsync();

            var workerOrdersList = await workerOrders
                .Select(x => (double)x.PostCost).ToListAsync();

            // Each row's request JSON is read as a container whose last "$values" entry holds the
            // order. Any failure reading that path inside the try is swallowed, which leaves
            // PostCost and IsCompleted at their defaults.
            for (int i = 0; i < itemsList.Count; i++)
            {
                var requestJObject = JsonConvert.DeserializeObject<object>(itemsList[i].RequestMessage) as Newtonsoft.Json.Linq.JContainer;
                try
                {
                    var o = requestJObject["$values"].Last();
                    var deliveryCost = Convert.ToDecimal(o["Order"]["DeliveryCost"]);
                    // Post cost is half the delivery cost taken from the request snapshot, rounded
                    // to cents with banker's rounding: 25.25 gives 12.625, which rounds to 12.62.
                    itemsList[i].PostCost =
                        decimal.Round(deliveryCost * 0.5m, 2, MidpointRounding.ToEven);
                    itemsList[i].IsCompleted = true;
                }
                catch (Exception)
                {

                }
            }

            // These totals run as separate database sums over the two order queries.
            decimal summaryCourierCost = await courierOrders.SumAsync(x => x.CourierCost);
            decimal summaryWorkerCost = await workerOrders.SumAsync(x => x.PostCost);

            // Averages fall back to 0 on empty lists, because Average throws on an empty sequence.
            // The courier average keeps two decimals (150.5 and 200 give 175.25). The worker
            // average is rounded to a whole number with ToEven, so 36.5 gives 36. TotalCount
            // re-runs the filtered report query as a count.
            var pagedData = new PaginationCourierObject<ReportCourierModel>
            {
                CurrentPage = currentPage,
                Items = itemsList,
                SummaryCourierCost = summaryCourierCost,
                SummaryWorkerCost = summaryWorkerCost,
                AverageCourierCost = courierOrdersList.Count == 0 ? 0 : Math.Round(courierOrdersList.Average(), 2),
                AverageWorkerCost = workerOrdersList.Count == 0 ? 0 : Math.Round(workerOrdersList.Average(), 0),
                TotalCount = await reports.CountAsync()
            };
            return pagedData;
        }
    }
}
