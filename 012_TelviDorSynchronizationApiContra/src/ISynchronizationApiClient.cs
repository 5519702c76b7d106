/*
 * Combines the category, payment-method, worker, transaction, printer, order-status, Noor and
 * call-center contracts into one client interface. It adds settings, stop-list, hall, menu and
 * reference-data calls on top.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Shared.Websocket;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.Synchronization.Api.Contracts
{
    /// <summary>
    /// An implementation must supply every member of all eight inherited interfaces as well as the
    /// calls declared below.
    /// </summary>
    public interface ISynchronizationApiClient : ISynchronizationCategoryApiService,
                                            ISynchronizationPaymentMethodApiService,
                                            ISynchronizationWorkerApiService,
                                            ISynchronizationTransactionApiService,
                                            ISynchronizationPrinterApiService,
                                            ISynchronizationOrderApiServiceEx,
                                            INoorApiService,
                                            ICallCenterOrderService
    {
        /// <summary>
        /// Same signature as ISynchronizationCommonApiSevice.UpdateTelegramSetting, but that
        /// interface is not inherited, so the client does not convert to it.
        /// </summary>
        Task UpdateTelegramSetting(TelegramSettingSync telegramSettingSync);
        Task<ResponseResult> UpdateStopList(IEnumerable<StopListChangedDto> list);
        Task<WebEvnovikHallDataDto> GetHallData();
        /// <summary>
        /// Takes only the Guid, so the acknowledged event is identified solely by this idempotency
        /// id.
        /// </summary>
        Task SipuniEventAck(System.Guid idempotencyId);
        Task<MxikContainerDto> LoadMxikCodes();
        Task<IEnumerable<WsCancelReason>> GetAllCancelReasons();
        Task<QrchikSettingSyncDto> GetQrchikSetting();
        Task<KioskSettingSyncDto> GetKioskSetting();
        Task<KioskMenuSyncDto> GetKioskMenu();
    }
}
