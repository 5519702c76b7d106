/*
 * Call-center order states with fixed numbers; an unset value reads as Pending, which is 0.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public enum CallCenterOrderStatusEnum
    {
        Pending = 0,
        Accepted = 1,
        Rejected = 2,
        Expired = 3,
        OK = 4,
        Queue = 5,
        InProcess = 6
    }
}
