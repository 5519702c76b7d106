/*
 * Returns the labels attached to one order's products. It splits them into labels on current order
 * items and labels on removed order items, and pairs each group with its product's id and title.
 */
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public partial class OrderController : BaseController
    {
        [HttpGet("{orderId}/labels")]
        public async Task<IActionResult> GetOrderLabels(int orderId)
        {
            // One query projects both item collections down to labels, product id and product
            // title, so full item and product entities are not loaded. FirstOrDefaultAsync takes
            // the order whose id matches.
            var orderLabels = await _dbContext.Orders.Where(t => t.Id == orderId)
                .Select(t => new
                {
                    LabelsFromOrderItems = t.OrderItems.Select(oi => new {oi.Labels, oi.ProductId, oi.Product.Title}),
                    LabelsFromRemovedOrderItems = t.RemovedOrderItems.Select(r =>
                        new {r.Labels, r.ProductId, r.Product.Title})
                }).FirstOrDefaultAsync();
            // Filtering and mapping run in memory on the already loaded projection. Entries whose
            // Labels collection is empty are dropped, so a product with no labels appears in
            // neither list.
            return Ok(new GetOrderLabelDto
            {
                OrderId = orderId,
                RemovedLabels = orderLabels.LabelsFromRemovedOrderItems.Where(labels =>
                        labels != null && labels.Labels.Any())
                    .Select(item => new ProductAndLabel(item.Title, item.ProductId, item.Labels)),
                AddedLabels = orderLabels.LabelsFromOrderItems.Where(labels => labels != null && labels.Labels.Any())
                    .Select(item => new ProductAndLabel(item.Title, item.ProductId, item.Labels))
            });
        }
    }
}
