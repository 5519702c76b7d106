/*
 * Builds a success result describing one main order and the orders united with it. It looks up the
 * creator's and caller's worker names and the main table with its hall title. It takes kitchen
 * items from whichever response is supplied, then packs them with the main table, main order and
 * other order ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Evnovik.Integration;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Telvidor.Application.Contract.Services;
using Dapper;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Order = TelviDor.Domain.Entities.Order;

namespace Telvidor.Application.Services
{
    public partial class OrderOperationService : IOrderOperationService
    {
        public async Task<Result<TableUnionedResult>> UpdateUnionedOrder(Order mainOrder, int workerId, IOrderResponse orderResponse = null, IOrderUpdateResponse orderUpdateResponse = null, IEnumerable<Order> otherOrders = null)
        {
            // One query serves both names; if workerId equals the creator's id, the dictionary
            // simply holds one entry.
            var workerNames = await _dbContext.Workers.Where(f => f.Id == mainOrder.WorkerCreateId || f.Id == workerId)
                .Select(f => new
                {
                    f.Id,
                    f.Name
                }).ToDictionaryAsync(f => f.Id, f => f.Name);

            // A null creator id is looked up as 0; any missed lookup leaves the name null instead
            // of throwing.
            workerNames.TryGetValue(mainOrder.WorkerCreateId ?? 0, out var workerName);
            workerNames.TryGetValue(workerId, out var workerNameCaller);

            // The main order's table is expected to exist, since its fields are read below without
            // a null check.
            var mainTable = await _dbContext.Tables.Where(t => t.Id == mainOrder.TableModelId)
                .Select(f => new
                {
                    f.Id,
                    f.Title,
                    HallTitle = f.Hall.Title
                }).FirstOrDefaultAsync();

            var orderItems = Enumerable.Empty<IAmOrderItem>();

            if (orderResponse is not null)
                orderItems = orderResponse.OrderItems;


            // When both responses are given, this assignment runs last, so the update response's
            // items win.
            if (orderUpdateResponse is not null)
                orderItems = orderUpdateResponse.OrderItemContainer.BuildItemsForKitchen();

            var result = new TableUnionedResult()
            {
                OrderKitchenData = new OrderKitchenData(
                    DateTime.Now,
                    "",
                    mainOrder.OrderNumber,
                    workerName,
                    workerNameCaller,
                    mainTable.Title,
                    mainTable.HallTitle,
                    mainTable.Id,
                    OrderType.Hall,
                    orderItems)
            };
            // Requires TableModelId to be set; Value throws on null.
            result.MainTableId = mainOrder.TableModelId.Value;
            result.MainOrderId = mainOrder.Id;
            // Null otherOrders gives an empty id list; the Select is lazy, so ids are read from
            // otherOrders when the list is enumerated.
            result.UnionedOrdersIdList = otherOrders?.Select(f => f.Id) ?? Enumerable.Empty<int>();
            result.OrderItemContainer = orderUpdateResponse != null ? orderUpdateResponse.OrderItemContainer : new OrderItemContainer();
            return Result<TableUnionedResult>.CreateSuccess(result);
        }
    }
}
