/*
 * Line of a ReadyProductOutCome giving a decimal count of one product, tied to its parent by id
 * and navigation.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities;

public class ReadyProductOutComeItem : BaseEntity
{
    public int ProductId { get; set; }
    public Product Product { get; set; }

    public decimal Count { get; set; }

    public ReadyProductOutCome ReadyProductOutCome { get; set; }
    public int ReadyProductOutComeId { get; set; }
}
