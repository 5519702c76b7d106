/*
 * Contract for a pre-order's notification: registering and removing it, postponing it with a
 * result DTO, and accepting the pre-order for a worker.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    public interface IPreOrderNotificationManager
    {
        Task<Result> RegisterNotification(int preOrderId);

        Task<Result> UnRegisterNotification(int preOrderId);

        Task<Result<PreOrderPostponeResultDto>> Postpone(int preOrderId);

        Task<Result> Accept(int preOrderId, int workerId);
    }
}
