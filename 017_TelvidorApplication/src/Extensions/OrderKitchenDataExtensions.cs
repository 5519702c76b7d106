/*
 * Assembles IOrderKitchenData for kitchen output from one of two sources. It can take an order
 * update response, whose container already holds the items. It can also take a stored Order, where
 * the worker name, table title and hall title are read from the database and the items are
 * resolved through EnsureFromOrderItems.
 */
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Models.Common;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Extensions
{
    public static class OrderKitchenDataExtensions
    {
        public static IOrderKitchenData KitchenDataFromUpdatedResponse(this IOrderUpdateResponse orderUpdateResponse,
            System.DateTime dateTime,
            string comment)
        {
            // ToList materializes the kitchen items once, so the data object holds a fixed list.
            var itemsForKitchen = orderUpdateResponse.OrderItemContainer.BuildItemsForKitchen().ToList();
            return new OrderKitchenData(dateTime, comment, orderUpdateResponse.OrderNumber,
                orderUpdateResponse.WorkerCreatedName, orderUpdateResponse.WorkerUpdatedName,
                orderUpdateResponse.TableTitle, orderUpdateResponse.HallTitle, orderUpdateResponse.TableModelId,
                orderUpdateResponse.OrderType, itemsForKitchen);
        }

        public static async Task<IOrderKitchenData> FromOrderEntity(this TelviDorDbContext dbContext, Order order)
        {
            // With no creator id the name is an empty string; with an id but no matching worker
            // row, the ?. makes it null. The projection reads only Id and Name.
            var workerName = order.WorkerCreateId == null
                ? ""
                : (await dbContext.Workers.Select(t => new {t.Id, t.Name})
                    .FirstOrDefaultAsync(f => f.Id == order.WorkerCreateId))?.Name;

            var tableTitle = string.Empty;
            var hallTitle = string.Empty;
            // Titles are looked up only for table orders that have a table id, and otherwise stay
            // empty strings.
            if (order.OrderType == OrderType.Table && order.TableModelId != null)
            {
                var node = await dbContext.Tables.Select(t => new {t.Title, t.Id, HallTitle = t.Hall.Title})
                    .FirstOrDefaultAsync(t => t.Id == order.TableModelId);
                tableTitle = node.Title;
                hallTitle = node.HallTitle;
            }

            // If the order's items are not loaded, the kitchen data gets an empty item sequence.
            var orderItems = Enumerable.Empty<IAmOrderItem>();

            if (order.OrderItems != null)
            {
                var items = await order.OrderItems.EnsureFromOrderItems(dbContext);
                orderItems = items;
            }

            // The fourth argument is empty here, and the creator's name is passed in the fifth
            // position.
            var dto = new OrderKitchenData(order.Created, order.Comment, order.OrderNumber, string.Empty,
                workerName, tableTitle, hallTitle, order.TableModelId, order.OrderType,
                orderItems);

            return dto;
        }
    }
}
