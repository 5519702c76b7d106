/*
 * Adds canceled payment ids, removed positions, an optional applied version and a flag to
 * OrderBaseDto, so one object serves the create, update and complete interfaces.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class CompleteOrderDto : OrderBaseDto, IOrderCreateDto, IOrderUpdateDto, ICompleteOrderDto
    {
        public IEnumerable<int> CanceledPaymentsIdList { get; set; }

        public bool FromCompleteViewModel { get; set; }

        public int? AppliedVersion { get; set; }

        public IEnumerable<RemovedOrderItemDto> RemovedPositions { get; set; }
    }
}
