using System.Threading.Tasks;
using TelviDor.Shared.DTO;

namespace TelviDor.WebApi.Services.Http
{
    /// <summary>
    /// Sends worker payment records for orders to DorroRa.
    /// </summary>
    public interface IDorroRaWorkerOrderPaymentService
    {
        Task<bool> CreateOrUpdateWorkerPayment(DorroRaWorkerOrderPaymentDto dto);

        /// <summary>
        /// Reports that the order was canceled; returns true on success.
        /// </summary>
        Task<bool> OrderCanceld(int orderId);
    }
}
