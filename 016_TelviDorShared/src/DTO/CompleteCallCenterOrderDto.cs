/*
 * Extends CompleteOrderDto with one extra field, FoodPointId, and implements
 * ICompleteCallCenterOrderDto.
 */
namespace TelviDor.Shared.DTO
{
    public class CompleteCallCenterOrderDto : CompleteOrderDto, ICompleteCallCenterOrderDto
    {
        public int FoodPointId { get; set; }
    }
}
