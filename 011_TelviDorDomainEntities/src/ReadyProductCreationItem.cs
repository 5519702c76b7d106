/*
 * Line of a ReadyProductCreation giving the decimal count of one product, linked to its parent by
 * id and navigation.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities;

public class ReadyProductCreationItem : BaseEntity
{
    public decimal Count { get; set; }

    public Product Product { get; set; }
    public int ProductId { get; set; }

    public int ReadyProductCreationId { get; set; }
    public ReadyProductCreation ReadyProductCreation { get; set; }
}
