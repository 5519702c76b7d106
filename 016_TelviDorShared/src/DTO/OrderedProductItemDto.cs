/*
 * One ordered product line with its state, removal state and image, exposed through IHaveImage.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Models;

namespace TelviDor.Shared.DTO;
public class OrderedProductItemDto : IHaveImage
{
    public string Comment { get; set; }
    public int GroupNumber { get; set; }
    public int OrderId { get; set; }
    public DateTime Created { get; set; }
    public int OrderItemId { get; set; }
    public int ProductId { get; set; }
    public string ProductTitle { get; set; }
    /// <summary>
    /// Decimal, so fractional quantities fit.
    /// </summary>
    public decimal Count { get; set; }
    public string Image { get; set; }
    public OrderItemState State { get; set; }
    public RemovedOrderItemState RemovedState { get; set; }
    /// <summary>
    /// Starts false; a non-empty Image says nothing until this flag is set.
    /// </summary>
    public bool HasImage { get; set; } = false;
}
