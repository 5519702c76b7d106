/*
 * Carries an order id, one product entity and a list of product ids.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Models;

public class ProductsNotInSaleModel
{
    public int OrderId { get; set; }
    public Product SingleProduct { get; set; }
    public IEnumerable<int> ProductsId { get; set; }
}
