/*
 * Contract to deduct ingredients and semi-products for given order items, or restore them for an
 * order id; both return Warehouse rows.
 */
using TelviDor.Domain.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.Domain.Services;

public interface IProductConsumptionDataService
{
    Task<IEnumerable<Warehouse>> ConsumeIngredientsAndSemiProducts(IEnumerable<OrderItem> orderItems);

    Task<IEnumerable<Warehouse>> RestoreIngredientsAndSemiProducts(int orderId);
}
