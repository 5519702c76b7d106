/*
 * Adds the same four fields as CompleteOrderDto to OrderBaseDto, but does not implement
 * ICompleteOrderDto.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class UpdateOrderDto : OrderBaseDto, IOrderUpdateDto, IOrderCreateDto
    {
        public int? AppliedVersion { get; set; }

        public IEnumerable<int> CanceledPaymentsIdList { get; set; }

        public IEnumerable<RemovedOrderItemDto> RemovedPositions { get; set; }

        public bool FromCompleteViewModel { get; set; }
    }
}
