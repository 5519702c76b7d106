/*
 * Pairs a return's extended header with its line items.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class GetReturnOrderDetailedDto
{
    public GetReturnOrderExDto Data { get; set; }
    public IEnumerable<ReturnOrderLineDto> LineItems { get; set; }
}
