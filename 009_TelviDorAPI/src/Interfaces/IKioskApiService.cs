/*
 * Declares kiosk reads for settings, menu and printer setting, plus order creation and a status
 * lookup keyed by the idempotency id string rather than a numeric order id.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IKioskApiService
    {
        Task<KioskSettingDto> GetSetting();
        Task<KioskMenu> GetMenu();
        Task<PrinterSettingGetDto> GetPrinterSetting();
        Task<Result<KioskOrderCreatedResponse>> CreateOrder(KioskOrderDto kioskOrderDto);
        Task<KioskOrderStatusResponse> GetOrderStatus(string idempotencyId);

    }
}
